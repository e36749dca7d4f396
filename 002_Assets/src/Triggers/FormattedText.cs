/*
 * Parses a template string into segments of plain text and bracketed argument tokens. For each
 * token it records whether the token names the context or a numbered argument. It also builds a
 * composite-format string in which tokens become sequential placeholders. Only the raw text is
 * serialized; the parsed segments and the formatted string are rebuilt on every Text assignment
 * and after deserialization.
 */
using UnityEngine;
using System;

namespace Triggers
{
    [Serializable]
    public class FormattedText : ISerializationCallbackReceiver
    {
        [SerializeField]
        private string text;

        public Data[] children;
        public string Text
        {
            get
            {
                return this.text;
            }
            set
            {
                this.text = value;
                this.BuildDatas();
            }
        }

        public string Formatted { get; private set; }

        public FormattedText(string text = "")
        {
            this.Text = text;
        }

        public void BuildDatas()
        {
            string[] split = TriggerUtils.SplitFormattedString(this.Text, true);
            this.children = new Data[split.Length];

            string formatted = "";

            int counter = 0;
            for (int i = 0; i < split.Length; i++)
            {
                string child = split[i];
                Data data = new Data();

                // A token such as [0:bool] gives index 0 and name bool, and [c:trigger] marks the
                // context. The name is everything after the first colon, or the whole contents if
                // there is no colon.
                if (child.StartsWith("[") && child.EndsWith("]"))
                {
                    string contents = child.Substring(1, child.Length - 2);
                    data.text = contents.Substring(contents.IndexOf(':') + 1);

                    // An empty name, as in [0:] or [], throws here before the leading character is
                    // examined.
                    if(data.text.Length == 0)
                        throw new Exception("Argument must have a name.");

                    if (contents[0] == 'c')
                    {
                        data.index = -1;
                        data.isContext = true;
                        data.isPlainText = false;
                        
                    }
                    else
                    {
                        // Only the first character is parsed, so an argument index is a single
                        // digit. A leading character that is neither c nor a digit throws
                        // FormatException.
                        data.index = int.Parse(contents[0].ToString());
                        data.isContext = false;
                        data.isPlainText = false;
                    }

                    // Placeholders are numbered by order of appearance, not by the token's index,
                    // and a token that ends the template adds nothing. For segments 'Hit ',
                    // '[0:x]', ' now', '[1:y]', Formatted becomes 'Hit {0} now'.
                    if(i != split.Length-1)
                        formatted += "{" + counter++ + "}";
                }
                else
                {
                    data.text = child;
                    data.index = -1;
                    data.isContext = false;
                    data.isPlainText = true;

                    formatted += child; 
                }

                this.children[i] = data;
            }

            this.Formatted = formatted;
        }

        public static implicit operator FormattedText(string text)
        {
            return new FormattedText(text);
        }

        private void OnEnable()
        {
            if (this.children == null) this.children = new Data[0];
        }

        /// <summary>
        /// Children and Formatted are not persisted, so they are rebuilt from the loaded text.
        /// </summary>
        public void OnAfterDeserialize()
        {
            this.BuildDatas();
        }

        public void OnBeforeSerialize()
        {
            
        }

        public class Data
        {
            public string text;
            public int index;
            public bool isContext = false;
            public bool isPlainText = true;
        }
    }
}
