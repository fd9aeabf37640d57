using System;

namespace DorlaVia.EditorUtils.EditorAtributes
{
    /// <summary>
    /// Inspector hint: the field is shown only while the named bool field is set. It changes
    /// nothing at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ConditionalHideAttribute : Attribute
    {
        public string ConditionalSourceField;

        public ConditionalHideAttribute(string conditionalSourceField)
        {
            ConditionalSourceField = conditionalSourceField;
        }
    }
}
