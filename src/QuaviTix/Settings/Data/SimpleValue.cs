/*
 * Pairs a raw string with the SimpleType that describes it. CopySimpleValue copies the string and
 * deep-copies the type through its virtual Copy, then casts the result back to SimpleType. The
 * cast holds for SimpleType, ListType and ObjectType, because each Copy returns its own kind and
 * all three are SimpleTypes.
 */
using System;

namespace QuaviTix.Settings.Data
{
    public class SimpleValue : Value
    {
        private SimpleType _type; 
        private string _value;

        public SimpleType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        public string Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }

        public override Value Copy()
        {
            return CopySimpleValue();
        }

        public SimpleValue CopySimpleValue()
        {
            return new SimpleValue()
            {
                Value = this.Value,
                Type = (SimpleType)this.Type.Copy()
            };
        }
    }
}
