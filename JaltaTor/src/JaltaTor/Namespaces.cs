// Namespaces the game's files name in using lines but that hold no type in this code (their
// types were not kept). Declaring them lets those using lines compile unchanged.
namespace JaltaTor.UI { }
namespace JaltaTor.Managers { }
namespace JaltaTor.Core { }
namespace JaltaTor.Audio { }
namespace JaltaTor.Players { }
namespace JaltaTor.Enemies { }
namespace JaltaTor.Terrain.Weather { }
namespace JaltaTor.Settings { }
namespace JaltaTor.Fights { }
namespace JaltaTor.Events { }
namespace JaltaTor.Data.Missions { }
namespace JaltaTor.Data.Character { }
namespace JaltaTor.CarScene { }
namespace JaltaTor.Abilitys { }
namespace Renrebex.UsedLibraries { }
namespace Renrebex.Progression.Error { }
namespace Renrebex.Statistics { }
namespace Renrebex.Service { }
namespace Renrebex.Monetization { }
namespace Refactor.DesignPatterns.Quest { }
namespace MitaRenGames { }
