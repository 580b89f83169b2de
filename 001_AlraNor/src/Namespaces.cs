// Namespaces that first-commit files import but that hold none of the types those files use. They
// are declared here, empty, so the using directives resolve.

namespace AlraNor.Common.Wpf.Windows { }
namespace Backup { }
namespace Capture { }
namespace ConfigPatching { }
namespace cshtKmSRZfOibaljaIh { }
namespace DatabaseSetup { }
namespace Devices { }
namespace Fe9ZMSrXqk1m3O4tSkE { }
namespace Installers { }
namespace KZr0ZEgQViN97F7d0aR { }
namespace PacketParsers { }
namespace PathLocations { }
namespace PokerClientSetup { }
namespace RecordFinding { }
namespace Settings { }
namespace SettingsServices { }
namespace SourceActions { }
namespace ujb8hUN3WW7jL1p16iw { }
namespace Updates { }
namespace xZqHJGrH0MhYYQDpxLt { }
namespace zI1YHnPW4Gy1mRvxj9o { }
