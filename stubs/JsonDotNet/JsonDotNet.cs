// JSON .NET for Unity's extra attributes (JsonDotNet.Extras.Attributes) are only imported by the game's
// scripts, never used: one empty marker type keeps the namespace.
namespace JsonDotNet.Extras.Attributes { internal class Marker { } }
