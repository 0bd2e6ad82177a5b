/*
 * Handed to IRPUserInterface.Start; Deactivated is the one notification that goes back through it.
 */
namespace App.RP.Common
{
    public interface IRPApplication
    {
        void Deactivated();
    }
}
