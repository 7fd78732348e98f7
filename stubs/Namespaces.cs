// Stands in for libraries whose namespaces src imports without using a type from them: RTL Text
// Mesh Pro, DOTween, ootii Messages, and the engine's scene management. A namespace needs one type to
// exist; each holds a placeholder.
namespace RTLTMPro { internal class Placeholder { } }
namespace DG.Tweening { internal class Placeholder { } }
namespace com.ootii.Messages { internal class Placeholder { } }
namespace UnityEngine.SceneManagement { internal class Placeholder { } }
