// Namespaces that files name in `using` lines with nothing used from them.
namespace SkyVuEngine.Utils
{
}

namespace Hats
{
}

namespace CustomCharacters
{
}

namespace Snails.GameData.Player
{
}

namespace Then.Match
{
}

namespace Chimera.GameSparks
{
}

namespace UI.Narration
{
}

namespace Chimera.Utility
{
}

namespace ObjectExtensions
{
}

namespace SkyVu.Common
{
}
