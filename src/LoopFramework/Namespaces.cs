// Namespaces that files of the framework and of the game name in using directives but take
// nothing from.
namespace LoopFramework.LinkedBus { }
namespace LoopFramework.Social { }
namespace LoopFramework.ExternalUtility { }
namespace LoopFramework.Fsm { }
namespace OnlineLibs.Social { }
namespace OnlineLibs.LinkedBus { }
namespace BaseCallback { }
