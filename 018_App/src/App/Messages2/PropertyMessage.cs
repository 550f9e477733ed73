/*
 * A name/value property message whose constructor sets the CODE_XML_PROPERTY code and an initial
 * kind of -1. ToString shows only name and value, and Clone returns a shallow MemberwiseClone
 * copy.
 */
using com.TalnoNor.Trading.message;

namespace App.Messages2
{
    public class PropertyMessage : Message
    {
        public ErrorCodeB propertyKind;
        public int index;
        public string name;
        public string value;

        public PropertyMessage()
        {
            Code = CODE_XML_PROPERTY;
            // Starts as -1 cast to ErrorCodeB instead of that type's default value.
            propertyKind = (ErrorCodeB)(-1);
        }

        public override string ToString()
        {
            return "XMLProperty-> Name: " + name + " Value: " + value;
        }

        public PropertyMessage Clone()
        {
            return (PropertyMessage)MemberwiseClone();
        }
    }
}
