// Stand-in for the Unity engine: namespaces that the scripts name but call nothing from.
namespace UnityEngine.AI { }

namespace UnityEngine.Rendering { }
