using System;
using System.Windows;
using System.Windows.Controls;
using PopupKeyboard;

namespace Example
{
    /// <summary>
    /// A host's part: a TextBox that opens a freshly dealt Keyboard when it gets focus, and takes
    /// the keys the Keyboard sends.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            TextBox textBox = new TextBox { Width = 300, Margin = new Thickness(8) };
            Keyboard keyboard = new Keyboard(textBox);

            textBox.GotFocus += (sender, e) =>
            {
                keyboard.Reload();
                keyboard.OpenKeyboard();
            };

            keyboard.OnKeyClick += (sender, key) =>
            {
                switch (key)
                {
                    case "back":
                        if (textBox.Text.Length > 0)
                        {
                            textBox.Text = textBox.Text.Substring(0, textBox.Text.Length - 1);
                        }
                        break;
                    case "clear":
                        textBox.Text = "";
                        break;
                    case "return":
                        // The end of input: the text stands as typed, and the Keyboard closes itself.
                        break;
                    default:
                        textBox.Text += key;
                        break;
                }
            };

            StackPanel panel = new StackPanel();
            panel.Children.Add(textBox);
            panel.Children.Add(keyboard);
            Window window = new Window { Title = "PopupKeyboard example", Width = 400, Height = 150, Content = panel };
            new Application().Run(window);
        }
    }
}
