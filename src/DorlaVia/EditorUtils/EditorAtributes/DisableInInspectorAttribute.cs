using System;

namespace DorlaVia.EditorUtils.EditorAtributes
{
    /// <summary>
    /// Inspector hint: the field is shown read-only. It changes nothing at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class DisableInInspectorAttribute : Attribute
    {
    }
}
