/*
 * Attached properties let an ItemsControl or Selector mark its item containers as first or last,
 * give each a 1-based position as text, and give each an ItemState relative to the selected
 * container. Setting MonitorItemChanged to true hooks the control's container generator and, for a
 * Selector, its SelectionChanged event. When containers finish generating, the visible ones are
 * numbered and their states recomputed. When the selection changes, states are recomputed around
 * the newly selected container and its state is copied into SelectedItemState. The FlowModel read
 * for the control decides whether states are recomputed, and only ChangeAll changes anything.
 */
namespace IXTATIX.Client.Resource.Helper
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    public class ItemsControlHelper
    {
        #region Dependency Properties
        /// <summary>
        /// IsFirstItem and IsLastItem are only written by SetFirstLastItem, for visible containers,
        /// so a hidden container keeps whatever flags it last had.
        /// </summary>
        public static readonly DependencyProperty IsLastItemProperty = DependencyProperty.RegisterAttached("IsLastItem", typeof(bool), typeof(ItemsControlHelper), new PropertyMetadata(false));
        public static readonly DependencyProperty IsFirstItemProperty = DependencyProperty.RegisterAttached("IsFirstItem", typeof(bool), typeof(ItemsControlHelper), new PropertyMetadata(false));
        /// <summary>
        /// Holds the container's 1-based position among visible containers as a string, for example
        /// "3"; it stays empty until containers are first generated while monitoring is on.
        /// </summary>
        public static readonly DependencyProperty ItemIndexProperty = DependencyProperty.RegisterAttached("ItemIndex", typeof(string), typeof(ItemsControlHelper), new PropertyMetadata(string.Empty));
        /// <summary>
        /// Set on the Selector itself and two-way by default, so a bound source receives the
        /// selected container's state and can also push a new one back through
        /// SelectedItemPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty SelectedItemStateProperty = DependencyProperty.RegisterAttached("SelectedItemState", typeof(ItemState), typeof(ItemsControlHelper), new FrameworkPropertyMetadata(ItemState.None, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(SelectedItemPropertyChanged)));
        public static readonly DependencyProperty ItemStateProperty = DependencyProperty.RegisterAttached("ItemState", typeof(ItemState), typeof(ItemsControlHelper), new FrameworkPropertyMetadata(ItemState.None, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)); 
        /// <summary>
        /// Its registered default, ChangeAll, is also the fallback UpdateItemState uses when no
        /// flow model can be found.
        /// </summary>
        public static readonly DependencyProperty FlowModelProperty = DependencyProperty.RegisterAttached("FlowModel", typeof(FlowModel), typeof(ItemsControlHelper), new UIPropertyMetadata(FlowModel.ChangeAll));
        /// <summary>
        /// Only the Selector and ItemsControl handlers react to this flag; on any other element,
        /// changing it does nothing.
        /// </summary>
        public static readonly DependencyProperty MonitorItemChangedProperty = DependencyProperty.RegisterAttached("MonitorItemChanged", typeof(bool), typeof(ItemsControlHelper), new PropertyMetadata(false, new PropertyChangedCallback(MonitorItemChangedPropertyChanged))); 
        #endregion

        public static bool GetIsLastItem(DependencyObject obj) { return (bool)obj.GetValue(IsLastItemProperty); }

        public static void SetIsLastItem(DependencyObject obj, bool value) { obj.SetValue(IsLastItemProperty, value); }

        public static bool GetIsFirstItem(DependencyObject obj) { return (bool)obj.GetValue(IsFirstItemProperty); }

        public static void SetIsFirstItem(DependencyObject obj, bool value) { obj.SetValue(IsFirstItemProperty, value); }

        public static string GetItemIndex(DependencyObject obj) { return (string)obj.GetValue(ItemIndexProperty); }

        public static void SetItemIndex(DependencyObject obj, string value) { obj.SetValue(ItemIndexProperty, value); }

        public static ItemState GetSelectedItemState(DependencyObject obj) { return (ItemState)obj.GetValue(SelectedItemStateProperty); }

        public static void SetSelectedItemState(DependencyObject obj, ItemState value) { obj.SetValue(SelectedItemStateProperty, value); }

        /// <summary>
        /// Runs when SelectedItemState changes on a Selector and copies the new value onto the
        /// ItemState of the selected item's container; any other sender is ignored.
        /// </summary>
        private static void SelectedItemPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Selector selector = sender as Selector;
            if (null != selector)
            {
                ItemState itemState = (ItemState)e.NewValue;
                // No state is written when the selected item has no generated container.
                UIElement uiElement = selector.ItemContainerGenerator.ContainerFromItem(selector.SelectedItem) as UIElement;
                if (null != uiElement)
                {
                    uiElement.SetValue(ItemStateProperty, itemState);
                }
            }
        }

        public static ItemState GetItemState(DependencyObject obj) { return (ItemState)obj.GetValue(ItemStateProperty); }

        public static void SetItemState(DependencyObject obj, ItemState value) { obj.SetValue(ItemStateProperty, value); }

        public static FlowModel GetFlowModel(DependencyObject obj) { return (FlowModel)obj.GetValue(FlowModelProperty); }

        public static void SetFlowModel(DependencyObject obj, FlowModel value) { obj.SetValue(FlowModelProperty, value); }

        public static bool GetMonitorItemChanged(DependencyObject obj) { return (bool)obj.GetValue(MonitorItemChangedProperty); }

        public static void SetMonitorItemChanged(DependencyObject obj, bool value) { obj.SetValue(MonitorItemChangedProperty, value); }

        private static void MonitorItemChangedPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Selector selector = sender as Selector;
            // Both casts are taken because a Selector is also an ItemsControl; testing the
            // Selector first keeps it out of the branch that never hooks SelectionChanged.
            ItemsControl itemsCtl = sender as ItemsControl;
            if (null != selector)
            {
                //先進行刪除事件的註冊，然後添加事件的註冊。解決一個對象事件註冊兩次的問題
                selector.ItemContainerGenerator.StatusChanged -= ItemContainerGeneratorStatusChanged;
                selector.SelectionChanged -= SelectionRowChanged;

                // On false the handlers stay removed, so clearing the flag detaches the control.
                if (Convert.ToBoolean(e.NewValue))
                {
                    selector.ItemContainerGenerator.StatusChanged += ItemContainerGeneratorStatusChanged;
                    selector.SelectionChanged += SelectionRowChanged;
                }
            }
            else if (null != itemsCtl)
            {
                //解決一個對象事件註冊兩次的問題
                itemsCtl.ItemContainerGenerator.StatusChanged -= ItemContainerGeneratorStatusChanged;

                if (Convert.ToBoolean(e.NewValue))
                {
                    itemsCtl.ItemContainerGenerator.StatusChanged += ItemContainerGeneratorStatusChanged;
                }
            }
        }

        /// <summary>
        /// Recomputes item states after a selection change and publishes the selected container's
        /// resulting state; a cleared selection or an ungenerated container changes nothing.
        /// </summary>
        private static void SelectionRowChanged(object sender,object e)
        {
            Selector selector = (Selector)sender;
            if (selector.SelectedItem != null)
            {
                // The flow model is read straight from the selector here, so UpdateItemState skips
                // its parent lookup.
                FlowModel flowModel = GetFlowModel(selector);
                UIElement uiElement = selector.ItemContainerGenerator.ContainerFromItem(selector.SelectedItem) as UIElement;
                if (null != uiElement)
                {
                    List<UIElement> items = GetItemList(selector.ItemContainerGenerator);
                    UpdateItemState(items, flowModel, uiElement);
                    // The callback then writes that same value back onto the same container, so
                    // the container is unchanged, while a two-way binding on SelectedItemState
                    // receives the state.
                    selector.SetValue(SelectedItemStateProperty, uiElement.GetValue(ItemStateProperty));
                }
            }
        }

        /// <summary>
        /// 更新集合元素的状態信息(遍歷集合，找到選中的行；將行對象的狀態設置為選中狀態--是下列元素的狀態更新模式的參考)
        /// </summary>
        private static void UpdateItemState(ICollection<UIElement> items, FlowModel? flowModel = null, UIElement selectedElement = null)
        {
            // A flow model is only looked up when the caller gave none; the first container is
            // used to reach its owning ItemsControl.
            if (!flowModel.HasValue && null != items && items.Count > 0)
            {
                DependencyObject templateParent = items.First();
                if (null != templateParent)
                {
                    flowModel = GetFlowModel(ControlHelper.GetParentObject<ItemsControl>(templateParent));
                }
            }
            // With an empty list nothing is looked up, so the registered default ChangeAll
            // applies, and the loop below then has nothing to visit.
            FlowModel ItemFlowModel = flowModel.HasValue ? flowModel.Value : (FlowModel)FlowModelProperty.DefaultMetadata.DefaultValue;

            if (null == selectedElement)
            {
                // With no element passed, the last visible container whose IsSelected is true is
                // taken; if there is none, selectedElement stays null and every item becomes None
                // under ChangeAll.
                selectedElement = items.LastOrDefault((item) => item != null && item.Visibility == Visibility.Visible && (bool)item.GetValue(Selector.IsSelectedProperty) == true);
            }

            switch (ItemFlowModel)
            {
                // These two models leave every existing state as it is.
                case FlowModel.ChangeAfter:
                case FlowModel.ChangeCurrentOnly:
                    break;
                case FlowModel.ChangeAll:
                    UpdateItemStateForAll(items, selectedElement);
                    break;
            }
        }
        /// <summary>
        /// 更新集合元素的状態信息(遍歷集合，找到選中的行；將行對象的狀態設置為選中狀態)
        /// </summary>
        private static void UpdateItemStateForAll(ICollection<UIElement> items, object selectedElement = null)
        {
            // isSelected records that a selection exists; isSelect turns true once the walk has
            // passed the selected container.
            bool isSelected = selectedElement != null;
            bool isSelect = false;

            foreach (var item in items)
            {
                if (item != null)
                {
                    if (item.Visibility == Visibility.Visible)
                    {
                        // Example: four visible containers with the third selected end up
                        // SuccessItem, SuccessItem, SelectedItem, NomalItem.
                        if (isSelected && !isSelect)
                        {
                            // This is a reference comparison, so only the exact container instance
                            // counts as selected.
                            if (item == selectedElement)
                            {
                                item.SetValue(ItemStateProperty, ItemState.SelectedItem);
                                isSelect = true;
                            }
                            else
                            {
                                item.SetValue(ItemStateProperty, ItemState.SuccessItem);
                            }
                        }
                        else if (isSelected && isSelect)
                        {
                            item.SetValue(ItemStateProperty, ItemState.NomalItem);
                        }
                        else
                        {
                            item.SetValue(ItemStateProperty, ItemState.None);
                        }
                    }
                    else
                    {
                        // Hidden containers become None and do not affect the before/after split
                        // of the visible ones.
                        item.SetValue(ItemStateProperty, ItemState.None);
                    }
                }
            }
        }


        /// <summary>
        /// 更新集合元素的狀態信息(遍歷集合，找到選中的行；將行對象的狀態設置為選中狀態)
        /// </summary>
        private static void ReverseUpdateItemState(ICollection<UIElement> items, object selectedElement = null)
        {
            // The walk matches UpdateItemStateForAll, except that visible containers before the
            // selection keep their current state; with four visible and the third selected, the
            // first two are untouched, then SelectedItem, NomalItem.
            bool isSelected = selectedElement != null;
            bool isSelect = false;

            foreach (var item in items)
            {
                if (item != null)
                {
                    if (item.Visibility == Visibility.Visible)
                    {
                        if (isSelected && !isSelect)
                        {
                            if (item == selectedElement)
                            {
                                item.SetValue(ItemStateProperty, ItemState.SelectedItem);
                                isSelect = true;
                            }
                        }
                        else if (isSelected && isSelect)
                        {
                            item.SetValue(ItemStateProperty, ItemState.NomalItem);
                        }
                        else
                        {
                            item.SetValue(ItemStateProperty, ItemState.None);
                        }
                    }
                    else
                    {
                        item.SetValue(ItemStateProperty, ItemState.None);
                    }
                }
            }
        }

        private static void ItemContainerGeneratorStatusChanged(object sender, object e)
        {
            ItemContainerGenerator generator = sender as ItemContainerGenerator;
            if (null != generator)
            {
                // Other generator statuses are ignored, so numbering and states are only refreshed
                // once generation completes.
                if (generator.Status == GeneratorStatus.ContainersGenerated)
                {
                    List<UIElement> items = GetItemList(generator);
                    SetFirstLastItem(items);
                    //将集合的行状态设置为“未选中”状态，为了解决性能问题，在这个地方进行了状态的重置;
                    UpdateItemState(items);
                }
            }
        }

        /// <summary>
        /// Collects containers by index from 0 upward, so the list holds them in item order and
        /// contains no nulls.
        /// </summary>
        private static List<UIElement> GetItemList(ItemContainerGenerator generator)
        {
            List<UIElement> sss = new List<UIElement>();
            UIElement element = null;
            int index = 0;
            // The loop ends at the first index with no container, so only the leading run of
            // generated containers is returned; an empty control gives an empty list.
            do
            {
                element = generator.ContainerFromIndex(index) as UIElement;
                if (null != element)
                {
                    sss.Add(element);
                    index++;
                }
            } while (null != element);
            return sss;
        }

        private static void SetFirstLastItem(IEnumerable<UIElement> items)
        {
            // Hidden or null entries are skipped, so the ends are the first and last visible
            // containers; if none is visible, nothing below runs.
            UIElement firstItem = items.FirstOrDefault(item => null != item && Visibility.Visible == item.Visibility);
            UIElement lastItem = items.LastOrDefault(item => null != item && Visibility.Visible == item.Visibility);

            if (null != firstItem && null != lastItem)
            {
                // Clearing before setting matters when one container is both ends: it ends up with
                // IsFirstItem and IsLastItem both true.
                firstItem.SetValue(IsLastItemProperty, false);
                lastItem.SetValue(IsFirstItemProperty, false);

                firstItem.SetValue(IsFirstItemProperty, true);
                lastItem.SetValue(IsLastItemProperty, true);

                // Example: visible A, B, C, D with a hidden X between B and C get 1, 2, 3, 4, and
                // X keeps its old index.
                int index = 1;
                firstItem.SetValue(ItemIndexProperty, index.ToString());
                foreach (var item in items)
                {
                    // The ends are skipped here because they are numbered outside the loop: the
                    // first is set before it and the last after it, as one more than the highest
                    // middle number (a single visible container is both, and keeps 1).
                    if (null != item && Visibility.Visible == item.Visibility && item != firstItem && item != lastItem)
                    {
                        index++;
                        item.SetValue(IsFirstItemProperty, false);
                        item.SetValue(IsLastItemProperty, false);
                        item.SetValue(ItemIndexProperty, index.ToString());
                    }
                }
                if (lastItem != firstItem)
                {
                    index++;
                    lastItem.SetValue(ItemIndexProperty, index.ToString());
                }
            }
        }
    }
}
