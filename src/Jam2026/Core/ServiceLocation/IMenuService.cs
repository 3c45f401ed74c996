/*
 * Menu contract that opens a given Menu or goes Back.
 */
using Jam2026.Core.UI;



namespace Jam2026.Core.ServiceLocation

{

    public interface IMenuService : IGameService

    {

        void OpenMenu (Menu newMenu);

        void Back();

    }

}
