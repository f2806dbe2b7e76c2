/*
 * Keeps the list of tabs and coordinates them. When any tab raises TabPressed, every other tab
 * gets TabClosed and the coin and heart bars are raised above the page that just moved to the
 * front. SwitchToTab opens a tab through the same path as a real press.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JalneRen
{
    public class TabManager
    {
        private List<Tab> _tabs = new List<Tab>();
        public TabManager()
        {

        }

        public void AddTab(Tab newTab)
        {
            _tabs.Add(newTab);
            newTab.TabPressed += delegate (Tab a)
            {
                foreach (Tab tab in _tabs)
                {
                    // Compared with the captured newTab, so the pressed tab isn't closed.
                    if (tab != newTab)
                    {
                        tab.TabClosed();
                    }
                }
                // The pressed tab has just moved itself to the front, so the bars are brought back
                // above it.
                CoinBar.instance.MoveToFront();
                HeartBar.instance.MoveToFront();
            };
        }

        public void UpdateContents()
        {
            foreach (Tab tab in _tabs)
            {
                tab.UpdateContents();
            }
        }

        public void SwitchToTab(Tab newTab)
        {
            // null is fine because TabButtonPressed ignores its argument; a disabled tab still
            // ignores the call.
            newTab.TabButtonPressed(null);
        }
    }
}
