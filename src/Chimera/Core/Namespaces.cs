// Namespaces of the Chimera framework that files name in `using` lines with nothing used from them.
namespace Chimera.Core.Inventory
{
}

namespace Chimera.Unity.Serialization
{
}

namespace Chimera.Utility
{
}

namespace Chimera.Collections.Generic
{
}

namespace Chimera.Photon
{
}
