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

namespace GameModes
{
}

namespace Features.AdjustableSettings
{
}

namespace Managers
{
}

namespace Snails.Multiplayer
{
}

namespace SnailAssets.Processor
{
}

namespace UI.TouchControls
{
}

namespace Snails.CharacterScripts
{
}

namespace CMF
{
}

namespace DG.Tweening
{
}
