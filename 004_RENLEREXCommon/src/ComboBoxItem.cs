/*
 * Holds one list entry's display text, keyed by either a Guid or an integer, with an optional tag
 * string.
 */
using System;

namespace RENLEREX.Common
{
    public class ComboBoxItem
    {
        public string Text { get; set; }

        public Guid ID { get; set; }
        public int Nr { get; set; }

        public string Tag { get; set; }

        /// <summary>
        /// A fresh Guid is generated here, while the text-and-number constructors set ID to
        /// Guid.Empty, which the IsValid extension reports as invalid.
        /// </summary>
        public ComboBoxItem()
        {
            ID = Guid.NewGuid();
            Text = "";
            Tag = "";
            Nr = 0;
        }
        public ComboBoxItem(string text, Guid id)
        {
            Text = text;
            ID = id;
            Nr = 0;
            Tag = "";
        }
        public ComboBoxItem(string text, int nr)
        {
            Text = text;
            Nr = nr;
            ID = Guid.Empty;
            Tag = "";
        }
        public ComboBoxItem(string text, int nr, string tag)
        {
            Text = text;
            Nr = nr;
            ID = Guid.Empty;
            Tag = tag; 
        }
    }

}
