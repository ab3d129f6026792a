// Stand-in for LemonUI (ObjectPool and LemonUI.Menus): working menus driven by the game's frontend
// controls. Instead of drawing, a menu is printed each time it opens or changes.
using System;
using System.Collections.Generic;
using System.Linq;
using GTA;
using LemonUI.Menus;

namespace LemonUI
{
    public class ObjectPool
    {
        private readonly List<NativeMenu> _menus = new List<NativeMenu>();
        private string _shown;

        public void Add(NativeMenu menu) => _menus.Add(menu);

        /// <summary>Does the visible menu's work for this frame: moves, changes and activates items from the controls pressed.</summary>
        public void Process()
        {
            // Only the first visible menu, in the order menus were added, reacts to controls and
            // is printed, whereas LemonUI's pool processes every menu added to it; after a control
            // is handled the visible menu is looked up again, so a menu hidden by cancel prints
            // nothing more.
            NativeMenu menu = _menus.FirstOrDefault(m => m.Visible);
            if (menu != null && menu.Items.Count > 0)
            {
                NativeItem item = menu.Items[menu.SelectedIndex];
                if (Game.IsControlJustPressed(Control.FrontendUp))
                    menu.SelectedIndex = (menu.SelectedIndex + menu.Items.Count - 1) % menu.Items.Count;
                else if (Game.IsControlJustPressed(Control.FrontendDown))
                    menu.SelectedIndex = (menu.SelectedIndex + 1) % menu.Items.Count;
                else if (Game.IsControlJustPressed(Control.FrontendLeft))
                    item.Change(-1);
                else if (Game.IsControlJustPressed(Control.FrontendRight))
                    item.Change(1);
                else if (Game.IsControlJustPressed(Control.FrontendAccept))
                    item.Activate();
                else if (Game.IsControlJustPressed(Control.FrontendCancel))
                    menu.Visible = false;
                menu = _menus.FirstOrDefault(m => m.Visible);
            }
            string shown = menu?.Render();
            if (shown != null && shown != _shown) Console.WriteLine(shown);
            _shown = shown;
        }
    }
}

namespace LemonUI.Menus
{
    public class NativeMenu
    {
        public NativeMenu(string title, string subtitle)
        {
            Title = title;
            Subtitle = subtitle;
        }

        public string Title { get; }
        public string Subtitle { get; }
        private bool _visible;

        /// <summary>A menu opens with its first item selected.</summary>
        public bool Visible
        {
            get => _visible;
            set
            {
                if (value && !_visible) SelectedIndex = 0;
                _visible = value;
            }
        }
        internal readonly List<NativeItem> Items = new List<NativeItem>();
        internal int SelectedIndex;

        public void Add(NativeItem item) => Items.Add(item);

        public void Clear()
        {
            Items.Clear();
            SelectedIndex = 0;
        }

        internal string Render() =>
            "[menu] " + Title + " - " + Subtitle + string.Concat(Items.Select((item, i) =>
                Environment.NewLine + (i == SelectedIndex ? "> " : "  ") + item.Title + item.Value
                + (string.IsNullOrEmpty(item.Description) ? "" : " (" + item.Description + ")")));
    }

    public class NativeItem
    {
        public NativeItem(string title) : this(title, "") { }

        public NativeItem(string title, string description)
        {
            Title = title;
            Description = description;
        }

        public string Title { get; }
        public string Description { get; }

        public event EventHandler Activated;

        internal virtual string Value => "";

        internal virtual void Activate() => Activated?.Invoke(this, EventArgs.Empty);

        internal virtual void Change(int step) { }
    }

    public class NativeListItem<T> : NativeItem
    {
        private readonly T[] _items;

        public NativeListItem(string title, params T[] items) : base(title) { _items = items; }

        public int SelectedIndex { get; set; }

        public T SelectedItem => _items[SelectedIndex];

        public event EventHandler ItemChanged;

        internal override string Value => ": < " + SelectedItem + " >";

        internal override void Change(int step)
        {
            SelectedIndex = (SelectedIndex + step + _items.Length) % _items.Length;
            ItemChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public class NativeCheckboxItem : NativeItem
    {
        public NativeCheckboxItem(string title, string description, bool check) : base(title, description) { Checked = check; }

        public bool Checked { get; set; }

        public event EventHandler CheckboxChanged;

        internal override string Value => Checked ? ": [x]" : ": [ ]";

        internal override void Activate()
        {
            Checked = !Checked;
            CheckboxChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
