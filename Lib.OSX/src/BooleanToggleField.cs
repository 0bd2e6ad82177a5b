/*
 * Adds left and right label texts to BooleanField. Each setter returns early on an equal value and
 * otherwise raises a change notification named after the property, so bound views refresh only on
 * a real change.
 */
namespace Lib.OSX
{
    public class BooleanToggleField : BooleanField
    {
        public BooleanToggleField()
        {
        }

        private string _labelLeft;
        public string LabelLeft
        {
            get { return _labelLeft; }
            set
            {
                // String equality is by value, and null equals null, so setting null twice raises
                // nothing.
                if (_labelLeft == value)
                {
                    return;
                }
                _labelLeft = value;
                RaisePropertyChanged("LabelLeft");
            }
        }

        private string _labelRight;
        public string LabelRight
        {
            get { return _labelRight; }
            set
            {
                if (_labelRight == value)
                {
                    return;
                }
                _labelRight = value;
                RaisePropertyChanged("LabelRight");
            }
        }
    }
}
