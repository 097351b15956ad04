/*
 * Declares PlayerPatches, an internal class with no members or patch attributes.
 */
namespace DalmeDex.Patches;
internal class PlayerPatches
{
}
