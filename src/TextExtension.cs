/*
 * XAML markup extension that returns the whole text of an application resource file, read as
 * UTF-8.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Markup;

namespace FenneDex
{
    public class TextExtension : MarkupExtension
    {
        private readonly string fileName;

        public TextExtension(string fileName)
        {
            this.fileName = fileName;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // The name is appended to the application pack root, so it resolves relative to the
            // application's resources.
            using (Stream stream = Application.GetResourceStream(new Uri(@"pack://application:,,,/" + fileName)).Stream)
            {
                using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
