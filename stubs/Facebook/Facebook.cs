// Facebook's SDK (Facebook.Unity) is only imported by the game's scripts here: an empty marker type
// keeps the namespace.
namespace Facebook.Unity { internal class Marker { } }
namespace Facebook.MiniJSON { internal class Marker { } }
