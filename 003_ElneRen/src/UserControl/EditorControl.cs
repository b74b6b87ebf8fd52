/*
 * Editor with a text keyboard that caps its text at MaxLength characters, 4096 by default, by
 * trimming in its own TextChanged handler.
 */
using Xamarin.Forms;

namespace ElneRen.UserControl
{
    public class EditorControl : Editor
    {
        int _maxLength;
        public EditorControl()
        {
            TextChanged += TextBoxControl_TextChanged;
            this.Keyboard = Keyboard.Text;
            _maxLength = 4096;
        }
        public int MaxLength
        {
            get
            {
                return _maxLength;
            }
            set
            {
                _maxLength = value;
            }
        }
        private void TextBoxControl_TextChanged(object sender, TextChangedEventArgs e)
        {
            Editor et = sender as Editor;
            string text = et.Text;
            if (text != null && text.Length > _maxLength)
            {
                // Only the final character is dropped; setting Text raises TextChanged again, so
                // 4098 characters with a 4096 limit take two passes.
                text = text.Remove(text.Length - 1);
                et.Text = text;
            }
        }
    }
}
