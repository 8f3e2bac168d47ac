// Stand-ins for libraries that the scripts only name in using lines (Unity's navigation and
// rendering, Lean GUI, the AltTester SDK, parts of PythonSharp, XenStudio's UI). A namespace
// reaches another assembly only through a type, so each holds one internal placeholder.
namespace UnityEngine.AI { internal class Placeholder { } }
namespace UnityEngine.Rendering { internal class Placeholder { } }
namespace Lean.Gui { internal class Placeholder { } }
namespace AltSDK { internal class Placeholder { } }
namespace PythonSharp.Helper.DataType { internal class Placeholder { } }
namespace PythonSharp.Components { internal class Placeholder { } }
namespace XenStudio.UI { internal class Placeholder { } }
namespace XenStudio.UI.Buttons { internal class Placeholder { } }
namespace XenStudio.UI.InAnimationTypes { internal class Placeholder { } }
namespace XenStudio.UI.MultipleCallBehaviours { internal class Placeholder { } }
namespace XenStudio.UI.MessageLayout { internal class Placeholder { } }
namespace XenStudio.UI.OutAnimationTypes { internal class Placeholder { } }
namespace XenStudio.UI.DragTypes { internal class Placeholder { } }
