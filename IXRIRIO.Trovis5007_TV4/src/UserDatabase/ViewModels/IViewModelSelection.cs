namespace IXRIRIO.Trovis5007_TV4.UserDatabase.ViewModels
{
    /// <summary>
    /// UI elements that want to have access to items in the user_database need
    /// to implement this interface.
    /// </summary>
    public interface IViewModelSelection
    {
        /// <summary>
        /// This function selects the corresponding viewmodel and expands the parent nodes of
        /// the selected node if available.
        /// </summary>
        void SelectViewModelOfItem(object a_item);
    }
}
