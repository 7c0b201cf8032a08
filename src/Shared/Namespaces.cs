// These namespaces are imported by some files but hold nothing.
namespace TownOfImpostors.Patches { }
namespace TownOfImpostors.OrderDialogues { }
namespace TownOfImpostors.Modifiers { }
namespace TownOfImpostors.Interfaces { }
namespace TownOfImpostors.Extensions { }
namespace TownOfImpostors.CustomObjects { }
namespace TownOfImpostors.Guis { }
namespace TownOfImpostors.Gamemode { }
namespace TownOfImpostors.Contexts { }
namespace TownOfImpostors.CustomOption { }
namespace TownOfImpostors.Enumerators { }
