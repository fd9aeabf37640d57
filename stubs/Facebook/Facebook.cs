// Stand-in for Facebook's SDK (Facebook.Unity, Facebook.MiniJSON): the game only imports its
// namespaces; there is no Facebook here.
namespace Facebook.Unity { internal class Marker { } }

namespace Facebook.MiniJSON { internal class Marker { } }
