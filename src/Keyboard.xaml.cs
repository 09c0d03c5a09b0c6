/*
 * Shows a WPF popup on-screen keyboard whose digit, letter and symbol keys are shuffled into a new
 * random order each time Reload runs, using a cryptographic random source. The constructor builds
 * the layout, anchors the popup below a target element, loads a close icon and applies a light
 * button style unless dark mode is asked for. Keys type into nothing directly: every handler
 * raises OnKeyClick with the key's label or a command word, and the subscriber decides what that
 * means. The fields n, c and s hold the current layouts that the buttons show, and the caps
 * handler rebuilds the letter keys from c. Most methods wrap their work in empty catch blocks, so
 * a failing step stops silently.
 */
using System;
using System.Security.Cryptography;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows;
using System.Windows.Input;

namespace PopupKeyboard
{
    /// <summary>
    /// Interaction logic for Keyboard.xaml
    /// </summary>
    public partial class Keyboard
    {
        /// <summary>
        /// The string is either a pressed key's one-character label or one of the words return,
        /// back or clear, so the two kinds never collide.
        /// </summary>
        public delegate void KeyClickDelegate(object sender, string s);
        /// <summary>
        /// With no subscriber, each Invoke in the handlers throws and the empty catch swallows it,
        /// so key presses have no effect.
        /// </summary>
        public event KeyClickDelegate OnKeyClick;

        /// <summary>
        /// Only OpenKeyboard and CloseKeyboard update this, each by reading popup.IsOpen back after
        /// setting it.
        /// </summary>
        public bool isOpen = false;
        /// <summary>
        /// Reload resets this to empty; nothing else in this class writes it.
        /// </summary>
        public string value = "";

        /// <summary>
        /// The current shuffled digit, letter and symbol orders; the character at index i is the
        /// label of the button with suffix i.
        /// </summary>
        private string n = "";
        private string c = "";
        private string s = "";

        public Keyboard(UIElement target,bool DarkMode = false)
        {
            // Must run first so that the named elements such as popup, grid and the buttons exist
            // before Reload and SetTarget use them.
            this.InitializeComponent();
            try
            {
                Reload();
                this.SetTarget(target);
                // If the image cannot be loaded, the catch leaves img_close without a source;
                // nothing else in this block comes after it.
                string imgPath = AppDomain.CurrentDomain.BaseDirectory + @"Common Components\Images\keyboard_close.png";
                this.img_close.Source = new BitmapImage(new Uri(imgPath, UriKind.Absolute));
            }
            catch (Exception)
            {
            }

            try
            {
                // Dark mode keeps the styles from the XAML. The loop casts every child of grid to
                // Button, so a child of another type throws and ends the restyling there; an empty
                // grid also leaves the border background unchanged.
                if (!DarkMode)
                {
                    foreach (Button child in grid.Children)
                    {
                        border.Background = Brushes.WhiteSmoke;
                        child.Style = this.Resources["WhiteButtonSquare"] as Style;
                    }
                }
            }
            catch (Exception)
            {

            }
        }



        #region RunTime-Method
        /// <summary>
        /// Fills every key from a fresh permutation. The fixed indices 0 to 9, 0 to 25 and 0 to 31
        /// match the lengths the three Random methods return. Because RandomString yields lowercase
        /// letters, a reload also undoes a caps toggle.
        /// </summary>
        public void Reload()
        {
            try
            {
                this.value = "";
                this.n = RandomNumber();
                this.btn_num0.Content = n[0].ToString();
                this.btn_num1.Content = n[1].ToString();
                this.btn_num2.Content = n[2].ToString();
                this.btn_num3.Content = n[3].ToString();
                this.btn_num4.Content = n[4].ToString();
                this.btn_num5.Content = n[5].ToString();
                this.btn_num6.Content = n[6].ToString();
                this.btn_num7.Content = n[7].ToString();
                this.btn_num8.Content = n[8].ToString();
                this.btn_num9.Content = n[9].ToString();
                this.c = RandomString();
                this.btn_char0.Content = c[0].ToString();
                this.btn_char1.Content = c[1].ToString();
                this.btn_char2.Content = c[2].ToString();
                this.btn_char3.Content = c[3].ToString();
                this.btn_char4.Content = c[4].ToString();
                this.btn_char5.Content = c[5].ToString();
                this.btn_char6.Content = c[6].ToString();
                this.btn_char7.Content = c[7].ToString();
                this.btn_char8.Content = c[8].ToString();
                this.btn_char9.Content = c[9].ToString();
                this.btn_char10.Content = c[10].ToString();
                this.btn_char11.Content = c[11].ToString();
                this.btn_char12.Content = c[12].ToString();
                this.btn_char13.Content = c[13].ToString();
                this.btn_char14.Content = c[14].ToString();
                this.btn_char15.Content = c[15].ToString();
                this.btn_char16.Content = c[16].ToString();
                this.btn_char17.Content = c[17].ToString();
                this.btn_char18.Content = c[18].ToString();
                this.btn_char19.Content = c[19].ToString();
                this.btn_char20.Content = c[20].ToString();
                this.btn_char21.Content = c[21].ToString();
                this.btn_char22.Content = c[22].ToString();
                this.btn_char23.Content = c[23].ToString();
                this.btn_char24.Content = c[24].ToString();
                this.btn_char25.Content = c[25].ToString();
                this.s = RandomSymbol();
                this.btn_symbol0.Content = s[0].ToString();
                this.btn_symbol1.Content = s[1].ToString();
                this.btn_symbol2.Content = s[2].ToString();
                this.btn_symbol3.Content = s[3].ToString();
                this.btn_symbol4.Content = s[4].ToString();
                this.btn_symbol5.Content = s[5].ToString();
                this.btn_symbol6.Content = s[6].ToString();
                this.btn_symbol7.Content = s[7].ToString();
                this.btn_symbol8.Content = s[8].ToString();
                this.btn_symbol9.Content = s[9].ToString();
                this.btn_symbol10.Content = s[10].ToString();
                this.btn_symbol11.Content = s[11].ToString();
                this.btn_symbol12.Content = s[12].ToString();
                this.btn_symbol13.Content = s[13].ToString();
                this.btn_symbol14.Content = s[14].ToString();
                this.btn_symbol15.Content = s[15].ToString();
                this.btn_symbol16.Content = s[16].ToString();
                this.btn_symbol17.Content = s[17].ToString();
                this.btn_symbol18.Content = s[18].ToString();
                this.btn_symbol19.Content = s[19].ToString();
                this.btn_symbol20.Content = s[20].ToString();
                this.btn_symbol21.Content = s[21].ToString();
                this.btn_symbol22.Content = s[22].ToString();
                this.btn_symbol23.Content = s[23].ToString();
                this.btn_symbol24.Content = s[24].ToString();
                this.btn_symbol25.Content = s[25].ToString();
                this.btn_symbol26.Content = s[26].ToString();
                this.btn_symbol27.Content = s[27].ToString();
                this.btn_symbol28.Content = s[28].ToString();
                this.btn_symbol29.Content = s[29].ToString();
                this.btn_symbol30.Content = s[30].ToString();
                this.btn_symbol31.Content = s[31].ToString();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// One static generator shared by all keyboards for every index draw.
        /// </summary>
        private static readonly RandomNumberGenerator random = RandomNumberGenerator.Create();

        /// <summary>
        /// Returns a uniform index in 0 to max - 1 by rejection sampling; max must be at least 1,
        /// as zero would divide by zero.
        /// </summary>
        private static int NextIndex(int max)
        {
            byte[] buffer = new byte[4];
            // Largest multiple of max that fits, e.g. max 10: uint.MaxValue % 10 is 5, so limit is
            // 4294967290. Draws from 4294967290 up are retried, leaving exactly 429496729 values
            // per remainder, which keeps the modulo unbiased.
            uint limit = uint.MaxValue - (uint.MaxValue % (uint)max);
            uint number;
            do
            {
                random.GetBytes(buffer);
                number = BitConverter.ToUInt32(buffer, 0);
            }
            while (number >= limit);
            // Below limit the remainder is equally likely to be any index; for max 1 this is
            // always 0.
            return (int)(number % (uint)max);
        }

        /// <summary>
        /// Draws one of the remaining digits, deletes it from the pool and appends it, giving a
        /// shuffle of all ten digits. E.g. drawing index 3 from "0123456789" takes '3' and leaves
        /// "012456789". The loop count must equal the pool size so that NextIndex never sees an
        /// empty pool.
        /// </summary>
        public static string RandomNumber()
        {
            string chars = "0123456789";
            string result = "";
            for (int i = 0; i < 10; i++)
            {
                char xchar = chars[NextIndex(chars.Length)];
                // Replace removes every copy of the drawn character; each appears once, so the
                // pool shrinks by exactly one per pass.
                chars = chars.Replace(xchar.ToString(), "");
                result += xchar;
            }
            return result;
        }

        /// <summary>
        /// The same draw-and-remove shuffle over the 26 lowercase letters.
        /// </summary>
        public static string RandomString()
        {
            string chars = "abcdefghijklmnopqrstuvwxyz";
            string result = "";
            for (int i = 0; i < 26; i++)
            {
                char xchar = chars[NextIndex(chars.Length)];
                chars = chars.Replace(xchar.ToString(), "");
                result += xchar;
            }
            return result;
        }

        /// <summary>
        /// The same shuffle over 32 distinct punctuation characters, which is why the loop runs 32
        /// times.
        /// </summary>
        public static string RandomSymbol()
        {
            string chars = "!\"#$%&'()*+,-./:;<=>?@[\\]^_`{|}~";
            string result = "";
            for (int i = 0; i < 32; i++)
            {
                char xchar = chars[NextIndex(chars.Length)];
                chars = chars.Replace(xchar.ToString(), "");
                result += xchar;
            }
            return result;
        }

        /// <summary>
        /// Can be called again later to move the popup under another element.
        /// </summary>
        public void SetTarget(UIElement target)
        {
            try
            {
                this.popup.PlacementTarget = target;
                this.popup.Placement = PlacementMode.Bottom;
            }
            catch (Exception)
            {

            }
        }

        public void OpenKeyboard()
        {
            try
            {
                this.popup.IsOpen = true;
                this.isOpen = this.popup.IsOpen;
            }
            catch (Exception)
            {

            }
        }

        public void CloseKeyboard()
        {
            try
            {
                this.popup.IsOpen = false;
                this.isOpen = this.popup.IsOpen;
            }
            catch (Exception)
            {

            }
        }

       
        #endregion


        #region Event-Handler

        /// <summary>
        /// c always holds all 26 letters in a single case, so checking for a lowercase a tells
        /// which case is shown. If c is still empty, the indexing throws and the catch leaves the
        /// keys as they were. Only the letter labels change, and Btn_Click sends labels, so the
        /// chosen case reaches the subscriber.
        /// </summary>
        private void Btn_cap_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (c.Contains("a"))
                {
                    c = c.ToUpper();
                }
                else
                {
                    c = c.ToLower();
                }
                this.btn_char0.Content = c[0].ToString();
                this.btn_char1.Content = c[1].ToString();
                this.btn_char2.Content = c[2].ToString();
                this.btn_char3.Content = c[3].ToString();
                this.btn_char4.Content = c[4].ToString();
                this.btn_char5.Content = c[5].ToString();
                this.btn_char6.Content = c[6].ToString();
                this.btn_char7.Content = c[7].ToString();
                this.btn_char8.Content = c[8].ToString();
                this.btn_char9.Content = c[9].ToString();
                this.btn_char10.Content = c[10].ToString();
                this.btn_char11.Content = c[11].ToString();
                this.btn_char12.Content = c[12].ToString();
                this.btn_char13.Content = c[13].ToString();
                this.btn_char14.Content = c[14].ToString();
                this.btn_char15.Content = c[15].ToString();
                this.btn_char16.Content = c[16].ToString();
                this.btn_char17.Content = c[17].ToString();
                this.btn_char18.Content = c[18].ToString();
                this.btn_char19.Content = c[19].ToString();
                this.btn_char20.Content = c[20].ToString();
                this.btn_char21.Content = c[21].ToString();
                this.btn_char22.Content = c[22].ToString();
                this.btn_char23.Content = c[23].ToString();
                this.btn_char24.Content = c[24].ToString();
                this.btn_char25.Content = c[25].ToString();

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Closing comes after the event, so a failing Invoke leaves the keyboard open.
        /// </summary>
        private void Btn_return_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.OnKeyClick.Invoke(this, "return");
                this.CloseKeyboard();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Needs no try block of its own because CloseKeyboard catches its own errors.
        /// </summary>
        private void Img_close_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.CloseKeyboard();
        }

        /// <summary>
        /// Sends the clicked button's current label, as set by Reload or caps; a sender without
        /// content throws and no event is raised.
        /// </summary>
        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OnKeyClick.Invoke(this, (sender as Button).Content.ToString());
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Sends only the command; removing a character is the subscriber's job.
        /// </summary>
        private void Btn_back_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OnKeyClick.Invoke(this, "back");
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Sends only the command and does not reset value or reshuffle the keys.
        /// </summary>
        private void Btn_clear_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OnKeyClick.Invoke(this, "clear");
            }
            catch (Exception)
            {

            }
        }
        #endregion
    }
}
