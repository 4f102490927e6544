// Stand-in for the SharpShell library, which is not served here: the attribute that registers a
// shell extension, and the context-menu base class that the file manager drives through COM.
// Without COM, the host program hands in the selected paths and calls the two steps itself.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SharpShell.Attributes
{
    public enum AssociationType
    {
        AllFiles
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class COMServerAssociationAttribute : Attribute
    {
        public COMServerAssociationAttribute(AssociationType associationType)
        {
            AssociationType = associationType;
        }

        public AssociationType AssociationType { get; private set; }
    }
}

namespace SharpShell.SharpContextMenu
{
    public abstract class SharpContextMenu
    {
        public IEnumerable<string> SelectedItemPaths { get; private set; }

        protected abstract bool CanShowMenu();

        protected abstract ContextMenuStrip CreateMenu();

        // What the shell does when a person right-clicks the selection: hand in the paths, ask
        // whether the menu shows, and when it does build it.
        public ContextMenuStrip QueryContextMenu(IEnumerable<string> selectedItemPaths, out bool canShow)
        {
            SelectedItemPaths = selectedItemPaths;
            canShow = CanShowMenu();
            return canShow ? CreateMenu() : null;
        }
    }
}
