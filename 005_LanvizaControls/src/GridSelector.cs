/*
 * Lets the user pick a rows-by-columns size by clicking in a grid of toggle buttons built inside
 * the templated UniformGrid. The Rows and Columns properties set how many buttons exist. Whenever
 * they change, or when the template is applied, the buttons are rebuilt and the current
 * SelectedSize is reapplied. Clicking a button writes its 1-based position into SelectedSize. That
 * property's change callback then checks the top-left block of buttons up to that size and
 * unchecks the rest. A shared flag keeps the check-state changes made by that pass from being read
 * back as user clicks.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Lanviza.Controls
{
    [TemplatePart(Name = SELECTORS, Type = typeof(UniformGrid))]
    public class GridSelector : Control
    {
        private const string SELECTORS = "PART_Selectors";

        /// <summary>
        /// Null until the template supplies the part; while it is null no buttons are built.
        /// </summary>
        private UniformGrid _selectors;
        /// <summary>
        /// Indexed [row, column] from zero; null until the first build.
        /// </summary>
        private ToggleButton[,] _buttons = null;

        /// <summary>
        /// Set while SelectSize changes IsChecked, so the Checked and Unchecked events that raises
        /// return early in OnButtonToggled instead of writing SelectedSize again.
        /// </summary>
        private bool _isInternalUpdate = false;

        /// <summary>
        /// Binds two-way by default, so a binding receives the size the user clicks.
        /// </summary>
        public static readonly DependencyProperty SelectedSizeProperty =
            DependencyProperty.Register(nameof(SelectedSize), typeof((int Rows, int Columns)), typeof(GridSelector),
                new FrameworkPropertyMetadata((0, 0), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnSelectedSizeChanged));

        public (int Rows, int Columns) SelectedSize
        {
            get => ((int Rows, int Columns))GetValue(SelectedSizeProperty);
            set => SetValue(SelectedSizeProperty, value);
        }

        private static void OnSelectedSizeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var size = ((int Rows, int Columns))e.NewValue;

            ((GridSelector) o).SelectSize(size.Rows, size.Columns);
        }

        /// <summary>
        /// Rows and Columns both default to 5 and give the button array its dimensions, so they
        /// must not be negative.
        /// </summary>
        public static readonly DependencyProperty RowsProperty =
            DependencyProperty.Register(nameof(Rows), typeof(int), typeof(GridSelector),
                new PropertyMetadata(5, OnMaxRowsChanged));

        public int Rows
        {
            get => (int) GetValue(RowsProperty);
            set => SetValue(RowsProperty, value);
        }

        private static void OnMaxRowsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((GridSelector) o).SetRows((int) e.NewValue);
        }

        public static readonly DependencyProperty ColumnsProperty =
            DependencyProperty.Register(nameof(Columns), typeof(int), typeof(GridSelector),
                new PropertyMetadata(5, OnMaxColumnsChanged));

        public int Columns
        {
            get => (int) GetValue(ColumnsProperty);
            set => SetValue(ColumnsProperty, value);
        }

        private static void OnMaxColumnsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((GridSelector) o).SetColumns((int) e.NewValue);
        }

        public static readonly DependencyProperty ItemStyleProperty =
            DependencyProperty.Register(nameof(ItemStyle), typeof(Style), typeof(GridSelector),
                new PropertyMetadata(null, OnItemStyleChanged));

        public Style ItemStyle
        {
            get => (Style) GetValue(ItemStyleProperty);
            set => SetValue(ItemStyleProperty, value);
        }

        private static void OnItemStyleChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((GridSelector) o).SetItemStyle(e.NewValue as Style);
        }

        static GridSelector()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GridSelector),
                new FrameworkPropertyMetadata(typeof(GridSelector)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _selectors = GetTemplateChild(SELECTORS) as UniformGrid;
            SetRowsAndColumns(_selectors, Rows, Columns);
        }

        private void SelectSize(ToggleButton[,] buttons, int rows, int columns)
        {
            // Before the template is applied the array is null; the size is applied later, when
            // SetRowsAndColumns builds the buttons.
            if (_isInternalUpdate || buttons == null)
            {
                return;
            }

            _isInternalUpdate = true;

            var buttonsRows = buttons.GetLength(0);
            var buttonsColumns = buttons.GetLength(1);

            // Clamping keeps the loops inside the array; zero or negative counts skip the first
            // loop and uncheck every button.
            rows = Math.Min(rows, buttonsRows);
            columns = Math.Min(columns, buttonsColumns);

            // Example: 5 by 5 buttons with size (2, 3) check [0..1, 0..2], six buttons, and the
            // second loop unchecks the other 19.
            for (var i = 0; i < rows; i++)
            {
                for (var j = 0; j < columns; j++)
                {
                    buttons[i, j].IsChecked = true;
                }
            }
            for (var i = 0; i < buttonsRows; i++)
            {
                for (var j = 0; j < buttonsColumns; j++)
                {
                    if (i >= rows || j >= columns)
                    {
                        buttons[i, j].IsChecked = false;
                    }
                }
            }

            _isInternalUpdate = false;
        }

        private void SelectSize(int rows, int columns)
        {
            SelectSize(_buttons, rows, columns);
        }

        private void OnButtonToggled(object sender, RoutedEventArgs e)
        {
            if (_isInternalUpdate)
            {
                return;
            }

            (sender as ToggleButton).IsChecked = true;

            // Tags are 1-based, so the button at [1, 2] sets SelectedSize to (2, 3), a selection
            // whose corner is that button.
            var tag = ((int Row, int Column))((ToggleButton) sender).Tag;
            SelectedSize = (tag.Row, tag.Column);
        }

        private void SetRowsAndColumns(UniformGrid grid, int rows, int columns)
        {
            if (grid == null)
            {
                return;
            }

            grid.Children.Clear();

            var buttons = new ToggleButton[rows, columns];
            var style = ItemStyle;

            for (var i = 0; i < rows; i++)
            {
                for (var j = 0; j < columns; j++)
                {
                    var button = new ToggleButton
                    {
                        Style = style,
                        Tag = (i + 1, j + 1) // for easy access from the event handler
                    };

                    button.Checked += OnButtonToggled;
                    button.Unchecked += OnButtonToggled;

                    grid.Children.Add(button);
                    buttons[i, j] = button;
                }
            }

            _buttons = buttons;
            // New buttons start unchecked, so the current selection is reapplied, clamped to the
            // new dimensions.
            SelectSize(_buttons, SelectedSize.Rows, SelectedSize.Columns);
        }

        private void SetRowsAndColumns(int rows, int columns)
        {
            SetRowsAndColumns(_selectors, rows, columns);
        }

        /// <summary>
        /// Before the template is applied _selectors is null, and the new count is only used at the
        /// next build.
        /// </summary>
        private void SetRows(int rows)
        {
            SetRowsAndColumns(rows, Columns);
        }

        private void SetColumns(int columns)
        {
            SetRowsAndColumns(Rows, columns);
        }

        private void SetItemStyle(Style style)
        {
            // Before the buttons exist this does nothing; SetRowsAndColumns reads ItemStyle when
            // it builds them.
            var buttons = _buttons;
            if (buttons == null)
            {
                return;
            }

            foreach (var button in buttons)
            {
                button.Style = style;
            }
        }
    }
}
