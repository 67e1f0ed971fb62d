using System.Collections.Generic;
using System.Windows.Forms;

namespace CADdyAddIn
{
    /// <summary>
    /// The add-in's texts by key. ThePool is the one pool; the first text given for a key stays, and
    /// a key without a text answers itself.
    /// </summary>
    internal class MessagePoolBase
    {
        private static MessagePoolBase _thePool = new MessagePoolBase();

        private Dictionary<string, string> _messages = new Dictionary<string, string>();

        internal static MessagePoolBase ThePool
        {
            get { return _thePool; }
        }

        internal void AddMessage(string key, string text)
        {
            if (!_messages.ContainsKey(key))
                _messages.Add(key, text);
        }

        internal string GetMessage(string key)
        {
            string text;
            return _messages.TryGetValue(key, out text) ? text : key;
        }

        /// <summary>
        /// Sets the texts the pool holds for "&lt;form name&gt;" and "&lt;form name&gt;.&lt;control
        /// name&gt;", for controls at any depth; the others keep their text.
        /// </summary>
        internal static void TranslateForm(Form form)
        {
            string text;
            if (ThePool._messages.TryGetValue(form.Name, out text))
                form.Text = text;
            TranslateControls(form.Name, form.Controls);
        }

        private static void TranslateControls(string formName, Control.ControlCollection controls)
        {
            string text;
            foreach (Control control in controls)
            {
                if (ThePool._messages.TryGetValue(formName + "." + control.Name, out text))
                    control.Text = text;
                TranslateControls(formName, control.Controls);
            }
        }
    }
}
