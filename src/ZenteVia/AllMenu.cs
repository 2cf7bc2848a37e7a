/*
 * Base for menus hosted in a parent control: subclasses fill the panel and react before showing,
 * after showing and on hiding. CURRENT_MENU is static, so one value, starting at NOMENU, is shared
 * by all menus.
 */
using System.Windows.Forms;

namespace ZenteVia
{
    public abstract class AllMenu
    {
        public Control parentPanel;
        protected bool allowFullAccess;
        protected static MenuList CURRENT_MENU = MenuList.NOMENU;
        public abstract void LoadParentPanel();

        protected string appNameSpace = typeof(AllMenu).Namespace;
        protected string notAllowedText = Resources2.MenuMessages.INFO_CHECK_TOP_DIALOG_END_DATE;
        public AllMenu(Control parentPan)
        {
            parentPanel = parentPan;
        }

        public abstract void Menu_Before_Show();
        public abstract void Menu_Shown();
        public abstract void Menu_Hidden();

        protected enum MenuList
        {
            NOMENU = 0, PRACTICE, VOCAGAME, MATHTIPS, MATHSOLVER
        }
    }
}
