/*
 * Builds the page layout in code: a loading overlay and the content stack share one cell of a root
 * grid inside a ScrollView. Their visibility comes from two separate view-model properties,
 * IsRunning1 and IsRunning2. The view model is wired in by the Prism locator. A header row and
 * five measurement rows come from the same table grid helper, and their value and count cells bind
 * to view-model properties by path. The pager and home buttons are boxes with a label stack laid
 * over them, and a tap binds to a named view-model command.
 */
namespace lanlaLor.Views {
    using Prism.Mvvm;
    using Xamarin.Forms;


    public partial class LYIPCCPP12Page : ContentPage {

        /// <summary>
        /// Shared by the table header cells and the "2" pager button, so both show the same fill.
        /// </summary>
        private static readonly Color HeaderColor = Color.FromRgb(4, 196, 194);

        /// <summary>
        /// Initializes component.
        /// </summary>
        private void InitializeComponent() {
            SetValue(ViewModelLocator.AutowireViewModelProperty, true);
            Background = new SolidColorBrush(Color.FromHex("#E0E0E0"));
            NavigationPage.SetHasNavigationBar(this, false);
            Title = "IPCC";

            var loadingGrid = new Grid();
            loadingGrid.SetBinding(IsVisibleProperty, "IsRunning1");
            loadingGrid.Children.Add(new BoxView { Color = Color.Black, Opacity = 0.3 });
            loadingGrid.Children.Add(new Label {
                Text = "請稍後",
                TextColor = Color.White,
                FontSize = 24,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            });

            var contentLayout = new StackLayout { Margin = new Thickness(12, 25, 12, 25) };
            contentLayout.SetBinding(IsVisibleProperty, "IsRunning2");

            contentLayout.Children.Add(new Label {
                Text = "PP1",
                HorizontalOptions = LayoutOptions.Fill,
                FontSize = 24,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(15)
            });

            var headerGrid = CreateTableGrid(-10);
            var nameHeader = CreateCell(0, HeaderColor);
            nameHeader.Text = "測項名稱";
            headerGrid.Children.Add(nameHeader);
            var valueHeader = CreateCell(1, HeaderColor);
            valueHeader.Text = "測值";
            headerGrid.Children.Add(valueHeader);
            var countHeader = CreateCell(2, HeaderColor);
            countHeader.Text = "超限次數";
            headerGrid.Children.Add(countHeader);
            AddBottomLine(headerGrid);
            contentLayout.Children.Add(headerGrid);

            contentLayout.Children.Add(CreateMeasurementRow("3307/NH3", "LYIPCCPP13307NH3Value", "LYIPCCPP13307NH3Count"));
            contentLayout.Children.Add(CreateMeasurementRow("3308/NH3", "LYIPCCPP13308NH3Value", "LYIPCCPP13308NH3Count"));
            contentLayout.Children.Add(CreateMeasurementRow("3309/CL2", "LYIPCCPP13309CL2Value", "LYIPCCPP13309CL2Count"));
            contentLayout.Children.Add(CreateMeasurementRow("3310/NH3", "LYIPCCPP13310NH3Value", "LYIPCCPP13310NH3Count"));
            contentLayout.Children.Add(CreateMeasurementRow("3311/NH3", "LYIPCCPP13311NH3Value", "LYIPCCPP13311NH3Count"));

            var bottomLayout = new StackLayout {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.EndAndExpand,
                Margin = new Thickness(0, 0, 0, 10)
            };

            var pagerLayout = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, 20)
            };
            pagerLayout.Children.Add(CreatePageButton("上一頁", Color.White, 85, "LYIPCCPP11Command", false, 5));
            pagerLayout.Children.Add(CreatePageButton("1", Color.White, 42, "LYIPCCPP11Command", true, 5));
            pagerLayout.Children.Add(CreatePageButton("2", HeaderColor, 42, null, true, 5));
            pagerLayout.Children.Add(CreatePageButton("下一頁", Color.FromRgb(157, 157, 157), 85, null, true, 0));
            bottomLayout.Children.Add(pagerLayout);

            var homeGrid = new Grid { HorizontalOptions = LayoutOptions.Center };
            var homeBox = new BoxView {
                BackgroundColor = Color.FromRgb(255, 160, 66),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HeightRequest = 60,
                WidthRequest = 150,
                CornerRadius = new CornerRadius(12)
            };
            AddTapCommand(homeBox, "JALNOVIAHomeCommand");
            homeGrid.Children.Add(homeBox);
            var homeStack = new StackLayout();
            AddTapCommand(homeStack, "JALNOVIAHomeCommand");
            homeStack.Children.Add(new Label {
                Margin = new Thickness(0, 13, 0, 0),
                Text = "回IPCC首頁",
                FontSize = 20,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Black
            });
            homeGrid.Children.Add(homeStack);
            bottomLayout.Children.Add(homeGrid);

            contentLayout.Children.Add(bottomLayout);

            var rootGrid = new Grid();
            rootGrid.Children.Add(loadingGrid);
            rootGrid.Children.Add(contentLayout);

            Content = new ScrollView { Content = rootGrid };
        }

        /// <summary>
        /// The negative top margin pulls each table grid up over the one before it: -10 for the
        /// header, -7 for the rows. Cells are inset by 1, so the black grid background shows as
        /// borders.
        /// </summary>
        private static Grid CreateTableGrid(double top) {
            var grid = new Grid {
                Margin = new Thickness(10, top, 10, 0),
                HeightRequest = 50,
                BackgroundColor = Color.Black,
                ColumnSpacing = 0,
                RowSpacing = 0
            };
            // Star widths of 1.5:1:1 give the name column 1.5/3.5, about 43% of the width.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.5, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            // This is an absolute 1.7-unit row that holds the bottom line, under the star row used
            // by the cells.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.7) });
            return grid;
        }

        private static Label CreateCell(int column, Color background) {
            var label = new Label {
                HorizontalOptions = LayoutOptions.Fill,
                FontSize = 18,
                FontAttributes = FontAttributes.Bold,
                BackgroundColor = background,
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(1)
            };
            Grid.SetColumn(label, column);
            Grid.SetRow(label, 0);
            return label;
        }

        /// <summary>
        /// No column is set, so the line sits in column 0. The black grid background fills the rest
        /// of row 1.
        /// </summary>
        private static void AddBottomLine(Grid grid) {
            var line = new BoxView { BackgroundColor = Color.Black };
            Grid.SetRow(line, 1);
            grid.Children.Add(line);
        }

        private static Grid CreateMeasurementRow(string name, string valuePath, string countPath) {
            var grid = CreateTableGrid(-7);
            var nameLabel = CreateCell(0, Color.White);
            nameLabel.Text = name;
            grid.Children.Add(nameLabel);
            var valueLabel = CreateCell(1, Color.White);
            valueLabel.SetBinding(Label.TextProperty, valuePath);
            grid.Children.Add(valueLabel);
            var countLabel = CreateCell(2, Color.White);
            countLabel.SetBinding(Label.TextProperty, countPath);
            grid.Children.Add(countLabel);
            AddBottomLine(grid);
            return grid;
        }

        /// <summary>
        /// When commandPath is null, no tap recognizer is attached, so the button does nothing
        /// whatever isEnabled says.
        /// </summary>
        private static Grid CreatePageButton(string text, Color color, double width, string commandPath, bool isEnabled, double rightMargin) {
            var grid = new Grid { Margin = new Thickness(0, 0, rightMargin, 0) };
            var box = new BoxView {
                BackgroundColor = color,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HeightRequest = 42,
                WidthRequest = width,
                CornerRadius = new CornerRadius(12),
                IsEnabled = isEnabled
            };
            var stack = new StackLayout();
            // The stack is added after the box, so it lies on top of it. Both get the recognizer
            // so that a tap anywhere on the button fires the command.
            if (commandPath != null) {
                AddTapCommand(box, commandPath);
                AddTapCommand(stack, commandPath);
            }
            grid.Children.Add(box);
            stack.Children.Add(new Label {
                Margin = new Thickness(0, 10, 0, 0),
                Text = text,
                FontSize = 17,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Black,
                IsEnabled = isEnabled
            });
            grid.Children.Add(stack);
            return grid;
        }

        private static void AddTapCommand(View view, string commandPath) {
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            view.GestureRecognizers.Add(tapGestureRecognizer);
        }
    }
}
