/*
 * Namespaces the game's files import but that hold nothing the game uses. Declaring them here lets
 * those using directives bind.
 */
namespace Fx
{
}

namespace RALRORIO.Xna
{
}

namespace RALRORIO.Formats
{
}

namespace RALRORIO.Utilities
{
}

namespace RALRORIO.Imaging.Scripting
{
}
