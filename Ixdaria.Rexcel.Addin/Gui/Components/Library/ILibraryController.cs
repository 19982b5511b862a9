/*
 * Declares two library contexts and a controller contract covering visibility changes, data
 * loading and load state.
 */
namespace Ixdaria.Rexcel.Addin.Gui.Components.Library
{
    public enum Context
    {
        Templates,
        StressTests
    }

    public interface ILibraryController
    {
        void VisibilityChanged(bool visible);

        void LoadData();

        bool IsLoaded();
    }
}
