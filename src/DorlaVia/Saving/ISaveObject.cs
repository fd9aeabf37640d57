namespace DorlaVia.Saving
{
    /// <summary>
    /// A saved object: its storage hooks OnSaveEvent, so the object's Save writes the storage.
    /// </summary>
    public interface ISaveObject
    {
        System.Action OnSaveEvent { get; set; }
    }
}
