/*
 * Gives a toolbar item a bindable IsVisible, which defaults to true and binds two-way. ToolbarItem
 * has no visibility of its own, so the change handler hides the item by removing it from the
 * parent ContentPage's ToolbarItems and shows it by adding it back.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace EvraRix.Controls
{
    public class BindableToolBarItem : ToolbarItem
    {
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create("IsVisible", typeof(bool), typeof(BindableToolBarItem), defaultValue: true, defaultBindingMode: BindingMode.TwoWay, propertyChanged: OnVisiblePropertyChanged);

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        private static void OnVisiblePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            BindableToolBarItem bindableToolBarItem = bindable as BindableToolBarItem;

            // A change made before the item has a parent is skipped and is not applied later.
            if (bindableToolBarItem.Parent == null)
                return;
            var items = (bindableToolBarItem.Parent as ContentPage).ToolbarItems;

            if (Convert.ToBoolean(newValue) && !items.Contains(bindableToolBarItem))
            {
                items.Add(bindableToolBarItem);
            }
            else if (!Convert.ToBoolean(newValue) && items.Contains(bindableToolBarItem))
            {
                items.Remove(bindableToolBarItem);
            }
        }

    }
}
