using System;

namespace DorlaVia.EditorUtils.EditorAtributes
{
    /// <summary>
    /// Inspector hint: the method gets a button that calls it. It changes nothing at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ShowAsButtonAttribute : Attribute
    {
    }
}
