/*
 * A callback contract that the user interface receives in Start, with a single Deactivated
 * notification.
 */
namespace App.JalvaVan.Common
{
    public interface IJalvaVanApplication
    {
        void Deactivated();
    } 
}
