/*
 * Pager adapter that builds one TutorialFragment per entry in Items. Only the first page receives
 * Instructions, and page labels count from one.
 */
using System.Collections.Generic;

using AndroidX.Fragment.App;

using OBRIVIK.MOB.APP.WALLET.DROID.Fragments;
using OBRIVIK.MOB.APP.WALLET.Models;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Helpers
{
    public class TutorialPagerAdapter : FragmentStatePagerAdapter
    {
        public string Instructions { get; set; }
        public IList<ItemList> Items { get; set; }

        /// <summary>
        /// With BehaviorResumeOnlyCurrentFragment, only the visible page's fragment is resumed.
        /// </summary>
        public TutorialPagerAdapter(FragmentManager fm) : base(fm, BehaviorResumeOnlyCurrentFragment) { }

        /// <summary>
        /// A null Items list gives zero pages instead of throwing.
        /// </summary>
        public override int Count => Items?.Count ?? 0;

        public override Fragment GetItem(int position)
        {
            // For example, position 0 gets the instructions and label "1", while position 2 gets
            // an empty instruction and label "3".
            var instruction = position == 0 ? Instructions : string.Empty;
            var page = $"{position + 1}";
            var fragment = new TutorialFragment(instruction, page, Items[position]);
            return fragment;
        }
    }
}
