// Stand-in: namespaces that src/ imports but whose types it never uses (DOTween, SimpleJSON and
// others). Compiled into Game.csproj, since an empty namespace exists only in its own compilation.
namespace DG.Tweening { }
namespace SimpleJSON { }
namespace FixedUnity { }
namespace Stores { }
namespace XiaoMing { }
namespace UnityEngine.SceneManagement { }
