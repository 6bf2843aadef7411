using System.Collections.Generic;

namespace PeldaRa.PlugIns.Settings.OffsetSearch
{
    /// <summary>
    /// Node of a check box tree: checking a node checks all its children, and a parent is checked,
    /// unchecked or undetermined (null) as its children are.
    /// </summary>
    public class TreeViewModel
    {
        private bool? isChecked = false;
        private TreeViewModel parent = null;

        public TreeViewModel(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
        public object Tag { get; set; }
        public bool IsInitiallySelected { get; set; }
        public List<TreeViewModel> Children { get; } = new List<TreeViewModel>();

        public bool? IsChecked
        {
            get { return isChecked; }
            set { SetIsChecked(value, true, true); }
        }

        /// <summary>
        /// Links the children to this node; call after adding them.
        /// </summary>
        public void Initialize()
        {
            foreach (TreeViewModel child in Children)
            {
                child.parent = this;
                child.Initialize();
            }
        }

        /// <summary>
        /// Takes the state of the children: their common state, or null when they differ. A node
        /// without children keeps its own state.
        /// </summary>
        public void VerifyCheckedState()
        {
            if (Children.Count == 0) return;

            bool? state = Children[0].IsChecked;
            foreach (TreeViewModel child in Children)
            {
                if (child.IsChecked != state)
                {
                    state = null;
                    break;
                }
            }
            SetIsChecked(state, false, true);
        }

        private void SetIsChecked(bool? value, bool updateChildren, bool updateParent)
        {
            if (value == isChecked) return;
            isChecked = value;

            if (updateChildren && isChecked.HasValue)
                foreach (TreeViewModel child in Children) child.SetIsChecked(isChecked, true, false);

            if (updateParent && parent != null) parent.VerifyCheckedState();
        }
    }
}
