namespace AF.Common
{
    /// <summary>
    /// A keyed value of a page. A key can hold several fields, told apart by Index.
    /// </summary>
    public abstract class Field
    {
        public string Key { get; set; }

        public int Index { get; set; }

        /// <summary>
        /// The element name of this field type in the stored page.
        /// </summary>
        internal abstract string TypeName { get; }

        /// <summary>
        /// The value as stored text, culture-invariant.
        /// </summary>
        internal abstract string Text { get; set; }

        internal Field Clone()
        {
            return (Field)MemberwiseClone();
        }

        internal static Field Create(string typeName)
        {
            switch (typeName)
            {
                case StringField.Name:
                    return new StringField();
                case BoolField.Name:
                    return new BoolField();
                case IntField.Name:
                    return new IntField();
                case DateField.Name:
                    return new DateField();
                case DoubleField.Name:
                    return new DoubleField();
            }
            return null;
        }
    }
}
