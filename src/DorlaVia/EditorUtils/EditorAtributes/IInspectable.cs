namespace DorlaVia.EditorUtils.EditorAtributes
{
    /// <summary>
    /// Marks a component whose inspector shows its runtime state.
    /// </summary>
    public interface IInspectable
    {
    }
}
