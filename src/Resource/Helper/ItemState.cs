/*
 * Two enums: the display state of a step item, and which items are restyled when the selection
 * moves.
 */
namespace IXTATIX.Client.Resource.Helper
{
    /// <summary>
    /// 步骤项的状态
    /// </summary>
    public enum ItemState
    {
        None,
        SelectedItem,
        SuccessItem,
        NomalItem
    }

    /// <summary>
    /// 选中项改变时更新哪些项的状态
    /// </summary>
    public enum FlowModel
    {
        ChangeAll,
        ChangeAfter,
        ChangeCurrentOnly
    }
}
