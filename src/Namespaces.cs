// Namespaces that the program's files import but that hold none of the types those files use.
// They are declared here, empty, so the using directives resolve.

namespace AlraNor.Common.Wpf.Windows { }
namespace Backup { }
namespace Capture { }
namespace ConfigPatching { }
namespace DatabaseSetup { }
namespace Devices { }
namespace Installers { }
namespace PacketParsers { }
namespace PathLocations { }
namespace PokerClientSetup { }
namespace Settings { }
namespace SettingsServices { }
namespace SourceActions { }
namespace Updates { }
