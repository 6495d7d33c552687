/*
 * Builds and shows the tray price popover. Each Toggle that opens it rebuilds the rows from the
 * settings snapshot, the license state and the pricing service's latest ticks, parks the window
 * off-screen so it can be measured, and then places its bottom-right corner just past the cursor.
 * The window does not change settings itself: row, chart and footer clicks go to the callbacks
 * passed to the constructor, while locked rows and the banner open the upgrade page in the shell.
 * Deactivation hides the window and records the time, which Toggle uses to ignore an immediate
 * reopen. While visible, the window rebuilds its content on every SnapshotUpdated from the pricing
 * service.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using WinColor = System.Windows.Media.Color;
using SpotBar.Core.Formatting;
using SpotBar.Core.Licensing;
using SpotBar.Core.Models;
using SpotBar.Core.Pricing;
using SpotBar.Core.Settings;

namespace SpotBar.Popover;

/// Panel positioned near the cursor. Per row: symbol glyph | name |
/// right-aligned Full price | signed change %; primary row gets an accent
/// wash; tap on unlocked row sets primary metal; tap on locked row opens
/// the web upgrade URL.
public partial class PopoverWindow : Window
{
    /// <summary>
    /// Opened through OpenUrl from both locked-row clicks and the upgrade banner.
    /// </summary>
    private static readonly Uri UpgradeUrl = new("https://store.example/buy");

    /// <summary>
    /// Kept as a Color rather than a brush because BuildMetalRow wraps it in a new SolidColorBrush
    /// for the primary row on each rebuild.
    /// </summary>
    private static readonly Color AccentBg = WinColor.FromArgb(0x33, 0x3F, 0x83, 0xF8);
    /// <summary>
    /// These brushes are static, so every popover instance and every rebuilt row shares the same
    /// objects instead of allocating new ones per element.
    /// </summary>
    internal static readonly SolidColorBrush PrimaryFg = new(WinColor.FromRgb(0xF2, 0xF2, 0xF2));
    internal static readonly SolidColorBrush SecondaryFg = new(WinColor.FromRgb(0x9A, 0x9A, 0x9A));
    private static readonly SolidColorBrush DividerBg = new(WinColor.FromRgb(0x2A, 0x2A, 0x2A));
    internal static readonly SolidColorBrush UpBrush = new(WinColor.FromRgb(0x4C, 0xC2, 0x6F));
    internal static readonly SolidColorBrush DownBrush = new(WinColor.FromRgb(0xE5, 0x53, 0x53));
    private static readonly SolidColorBrush UpgradeBg = new(WinColor.FromArgb(0x22, 0x3F, 0x83, 0xF8));

    /// <summary>
    /// Source of both the per-currency latest ticks read in BuildContent and the SnapshotUpdated
    /// event that triggers live rebuilds.
    /// </summary>
    private readonly MetalPricingService _pricing;
    private readonly SettingsStore _settings;
    private readonly LicenseStore _license;
    /// <summary>
    /// Callbacks let the owner act on clicks. The popover only invokes them and never changes the
    /// primary metal or opens windows on its own.
    /// </summary>
    private readonly Action<MetalSeries> _onSelectPrimary;
    private readonly Action<MetalSeries> _onOpenChart;
    private readonly Action _onOpenSettings;
    private readonly Action _onOpenVault;
    private readonly Action _onQuit;

    /// <summary>
    /// Starts at MinValue so the 250 ms check in Toggle can never suppress the first open, because
    /// UtcNow minus MinValue is enormous.
    /// </summary>
    private DateTimeOffset _dismissedAt = DateTimeOffset.MinValue;

    public PopoverWindow(
        MetalPricingService pricing,
        SettingsStore settings,
        LicenseStore license,
        Action<MetalSeries> onSelectPrimary,
        Action<MetalSeries> onOpenChart,
        Action onOpenSettings,
        Action onOpenVault,
        Action onQuit)
    {
        _pricing = pricing;
        _settings = settings;
        _license = license;
        _onSelectPrimary = onSelectPrimary;
        _onOpenChart = onOpenChart;
        _onOpenSettings = onOpenSettings;
        _onOpenVault = onOpenVault;
        _onQuit = onQuit;

        // InitializeComponent must run before BuildContent, since it creates the Root panel that
        // BuildContent fills.
        InitializeComponent();
        // Hiding on Deactivated makes the popover close when focus moves elsewhere. It only works
        // because ShowNearCursor calls Activate.
        Deactivated += OnDeactivated;
        // The handler stays attached until DisposeSubscriptions runs, so the pricing service keeps
        // this window reachable until then.
        _pricing.SnapshotUpdated += OnSnapshotUpdated;
    }

    public void Toggle()
    {
        // A second toggle while open just hides the window without recording _dismissedAt, so the
        // next toggle reopens it at once.
        if (IsVisible) { Hide(); return; }
        // Suppress reopens within 250 ms of a Deactivated dismissal so a click on
        // the tray icon to dismiss the popover doesn't immediately reopen it.
        if ((DateTimeOffset.UtcNow - _dismissedAt).TotalMilliseconds < 250) { return; }
        // Content is rebuilt on every open, so a hidden window that skipped snapshot updates still
        // shows current data.
        ShowNearCursor();
    }

    private void ShowNearCursor()
    {
        // Build content and show the window off-screen first so ActualWidth /
        // ActualHeight reflect the full content extent, then position it.
        BuildContent();
        // Moving the window far off-screen keeps the unpositioned first frame out of view while
        // Show lays it out to its real size.
        Left = -10000;
        Top = -10000;
        Show();
        // Activate gives the window focus, which is what lets a later click elsewhere raise
        // Deactivated and dismiss it.
        Activate();
        PositionNearCursor();
    }

    /// Re-position after the HWND and per-monitor DPI handshake are complete.
    protected override void OnSourceInitialized(EventArgs e)
    {
        base.OnSourceInitialized(e);
        // On the first Show this runs before ShowNearCursor's own positioning call, and the later
        // call repeats the placement with measured sizes.
        PositionNearCursor();
    }

    private void PositionNearCursor()
    {
        // Window.Left/Top are in device-independent pixels; Cursor is in
        // physical pixels.
        var source = PresentationSource.FromVisual(this);
        // Before the window has an HWND there is no composition target to convert pixels, so
        // positioning is skipped and left to the later call.
        if (source?.CompositionTarget == null) return;
        var fromDevice = source.CompositionTarget.TransformFromDevice;

        var cursorRaw = System.Windows.Forms.Cursor.Position;
        var screen = System.Windows.Forms.Screen.FromPoint(cursorRaw).WorkingArea;

        // The anchor sits 8 px right of and below the cursor but at least 4 px inside the working
        // area. For example, a cursor at (1900, 1070) on a 1920×1040 working area gives curX =
        // min(1908, 1916) = 1908 and curY = min(1078, 1036) = 1036.
        var curX = Math.Min(cursorRaw.X + 8, screen.Right - 4);
        var curY = Math.Min(cursorRaw.Y + 8, screen.Bottom - 4);

        // The device-to-DIP transform divides by the display scale. At 150 % the anchor (1908,
        // 1036) becomes about (1272, 690.7).
        var dipPoint = fromDevice.Transform(new Point(curX, curY));
        // UpdateLayout forces a measure pass so ActualWidth and ActualHeight match the freshly
        // built content before they are read.
        UpdateLayout();
        // If layout has not produced a size yet, the declared Width and a fixed 320 DIP height are
        // used instead.
        var actualWidth = ActualWidth > 0 ? ActualWidth : Width;
        var actualHeight = ActualHeight > 0 ? ActualHeight : 320;
        // Subtracting the size puts the window's bottom-right corner on the anchor, so the popover
        // opens above and left of the cursor. With a 300 DIP width and the example above, Left =
        // 1272 − 300 = 972.
        Left = dipPoint.X - actualWidth;
        Top = dipPoint.Y - actualHeight;
    }

    private void OnDeactivated(object? sender, EventArgs e)
    {
        // Recorded before hiding so that a tray click which both deactivates the window and calls
        // Toggle falls inside the 250 ms window.
        _dismissedAt = DateTimeOffset.UtcNow;
        Hide();
    }

    private void OnSnapshotUpdated(object? sender, PriceSnapshotEventArgs e)
    {
        // BeginInvoke runs the rebuild on the window's dispatcher thread whatever thread raised
        // the event, and it does so asynchronously without blocking the sender.
        Dispatcher.BeginInvoke(() =>
        {
            // A hidden window is not rebuilt here, because ShowNearCursor rebuilds it on the next
            // open.
            if (IsVisible) BuildContent();
        });
    }

    /// Frees the event subscriptions registered in the constructor.
    public void DisposeSubscriptions()
    {
        _pricing.SnapshotUpdated -= OnSnapshotUpdated;
        Deactivated -= OnDeactivated;
    }

    private void BuildContent()
    {
        // Every call discards all previous rows, so handlers captured by old rows disappear with
        // them.
        Root.Children.Clear();
        // The settings snapshot depends on the Pro flag, and its DisplayCurrency selects which
        // currency's ticks are read.
        var snap = _settings.Snapshot(_license.IsPro);
        var latest = _pricing.Latest(snap.DisplayCurrency);
        var isPro = _license.IsPro;

        for (var i = 0; i < MetalSeriesExtensions.AllCases.Count; i++)
        {
            var metal = MetalSeriesExtensions.AllCases[i];
            // Without Pro only Gold is unlocked, and every other metal gets the lock badge and
            // routes clicks to the upgrade page.
            var isLocked = !isPro && metal != MetalSeries.Gold;
            // A metal missing from the dictionary leaves tick null, which BuildPriceColumn renders
            // as a dash.
            latest.TryGetValue(metal, out var tick);
            Root.Children.Add(BuildMetalRow(metal, metal == snap.PrimaryMetal, isLocked, tick));
            // Dividers go only between metal rows. With three metals the order is row, divider,
            // row, divider, row, with no divider after the last one.
            if (i < MetalSeriesExtensions.AllCases.Count - 1)
                Root.Children.Add(BuildDivider());
        }
        if (!isPro)
        {
            Root.Children.Add(BuildDivider());
            Root.Children.Add(BuildUpgradeBanner());
        }
        // The footer always gets a divider above it, whether the last element is a metal row or
        // the banner.
        Root.Children.Add(BuildDivider());
        Root.Children.Add(BuildFooter(latest));
    }

    private UIElement BuildMetalRow(MetalSeries metal, bool isPrimary, bool isLocked, PriceTick? tick)
    {
        // The outer grid has two sibling cells: the clickable row body and the chart cell. Keeping
        // them as siblings rather than nesting one in the other means a chart click does not
        // bubble into the row handler.
        var row = new Grid
        {
            Background = isPrimary ? new SolidColorBrush(AccentBg) : Brushes.Transparent,
        };
        row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });   // chart cell

        // Inner grid: symbol tile + name + price column.
        var inner = new Grid { Margin = new Thickness(0) };
        // The fixed 40 px first column keeps symbols centered in equal tiles, so names start at
        // the same x on every row.
        inner.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
        inner.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        inner.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

        var symbol = new TextBlock
        {
            Text = metal.SymbolForUI(),
            Foreground = isLocked ? SecondaryFg : PrimaryFg,
            FontFamily = new FontFamily("Consolas"),
            FontSize = 14,
            FontWeight = FontWeights.SemiBold,
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center,
            Opacity = isLocked ? 0.65 : 1.0,
        };
        Grid.SetColumn(symbol, 0);
        inner.Children.Add(symbol);

        var nameBlock = new TextBlock
        {
            Text = metal.DisplayName(),
            Foreground = isLocked ? SecondaryFg : PrimaryFg,
            FontSize = 13,
            VerticalAlignment = VerticalAlignment.Center,
            Opacity = isLocked ? 0.65 : 1.0,
        };
        Grid.SetColumn(nameBlock, 1);
        inner.Children.Add(nameBlock);

        // Both builders return elements that are right-aligned in the Auto column, so prices and
        // badges line up at the right edge of the row body.
        FrameworkElement priceOrBadge = isLocked ? BuildLockBadge() : BuildPriceColumn(tick);
        priceOrBadge.HorizontalAlignment = HorizontalAlignment.Right;
        priceOrBadge.VerticalAlignment = VerticalAlignment.Center;
        Grid.SetColumn(priceOrBadge, 2);
        inner.Children.Add(priceOrBadge);

        // A transparent Background, unlike a null one, makes the whole padded border hit-testable,
        // so clicks on empty space between texts still register.
        var rowInner = new Border
        {
            Background = Brushes.Transparent,
            Padding = new Thickness(12, 10, 8, 10),
            Child = inner,
            Cursor = Cursors.Hand,
        };
        // The lambda captures this row's metal and isLocked values from build time, and that stays
        // correct because any change in license or settings is only shown after a rebuild.
        rowInner.MouseLeftButtonUp += (_, _) =>
        {
            if (isLocked) OpenUrl(UpgradeUrl);
            else _onSelectPrimary(metal);
        };
        Grid.SetColumn(rowInner, 0);
        row.Children.Add(rowInner);

        if (!isLocked)
        {
            // Chart cell — own hit zone outside rowInner so tapping the
            // glyph doesn't also call _onSelectPrimary. Hover flips the
            // stroke from the secondary to the primary foreground.
            var chartBtn = new Border
            {
                Background = Brushes.Transparent,
                Padding = new Thickness(8, 10, 12, 10),
                Cursor = Cursors.Hand,
                ToolTip = $"Open {metal.DisplayName()} chart",
            };
            var chartGlyph = new Path
            {
                Stroke = SecondaryFg,
                StrokeThickness = 1.5,
                StrokeStartLineCap = PenLineCap.Round,
                StrokeEndLineCap = PenLineCap.Round,
                StrokeLineJoin = PenLineJoin.Round,
                Data = Geometry.Parse("M0,9 L4,5 L8,7 L12,2 L16,4"),
                Width = 16,
                Height = 12,
                VerticalAlignment = VerticalAlignment.Center,
                SnapsToDevicePixels = false,
            };
            chartBtn.Child = chartGlyph;
            chartBtn.MouseEnter += (_, _) => chartGlyph.Stroke = PrimaryFg;
            chartBtn.MouseLeave += (_, _) => chartGlyph.Stroke = SecondaryFg;
            // Only unlocked rows get the chart button, so _onOpenChart is never called for a
            // locked metal.
            chartBtn.MouseLeftButtonUp += (_, _) => _onOpenChart(metal);
            Grid.SetColumn(chartBtn, 1);
            row.Children.Add(chartBtn);
        }
        else
        {
            // Reserve the chart-cell column on locked rows so rows line up.
            var chartSpacer = new Border { Width = 32 };
            Grid.SetColumn(chartSpacer, 1);
            row.Children.Add(chartSpacer);
        }

        return row;
    }

    /// Lock pill for locked rows: Segoe MDL2 lock glyph + "Pro" in 11 pt SemiBold.
    private static FrameworkElement BuildLockBadge()
    {
        var stack = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };
        stack.Children.Add(new TextBlock
        {
            Text = "\uE72E",
            FontFamily = new FontFamily("Segoe MDL2 Assets"),
            FontSize = 11,
            Foreground = SecondaryFg,
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(0, 0, 4, 0),
        });
        stack.Children.Add(new TextBlock
        {
            Text = "Pro",
            FontSize = 11,
            FontWeight = FontWeights.SemiBold,
            Foreground = SecondaryFg,
            VerticalAlignment = VerticalAlignment.Center,
        });
        return stack;
    }

    private static FrameworkElement BuildPriceColumn(PriceTick? tick)
    {
        // A missing tick shows a dash in place of the price and never shows a change line.
        if (tick is null)
        {
            return new TextBlock { Text = "—", Foreground = SecondaryFg, FontSize = 13 };
        }
        var stack = new StackPanel { Orientation = System.Windows.Controls.Orientation.Vertical, HorizontalAlignment = HorizontalAlignment.Right };
        stack.Children.Add(new TextBlock
        {
            Text = PriceFormatter.Full(tick.Value, tick.Currency),
            Foreground = PrimaryFg,
            FontFamily = new FontFamily("Consolas"),
            FontSize = 13,
            HorizontalAlignment = HorizontalAlignment.Right,
        });
        // The change line appears only when the tick carries a non-null SignificantChangePercent
        // value.
        if (tick.SignificantChangePercent is { } pct)
        {
            // Zero counts as up. For example, −1.234 gives a ▼ in DownBrush followed by
            // Percent(1.234), so the arrow rather than a minus sign carries the sign.
            var isUp = pct >= 0;
            var absPct = Math.Abs(pct);
            var rowStack = new StackPanel
            {
                Orientation = System.Windows.Controls.Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0, 1, 0, 0),
            };
            rowStack.Children.Add(new TextBlock
            {
                Text = isUp ? "▲" : "▼",
                FontSize = 9,
                Foreground = isUp ? UpBrush : DownBrush,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 3, 0),
            });
            rowStack.Children.Add(new TextBlock
            {
                Text = PriceFormatter.Percent(absPct),
                FontSize = 11,
                FontFamily = new FontFamily("Consolas"),
                Foreground = isUp ? UpBrush : DownBrush,
                VerticalAlignment = VerticalAlignment.Center,
            });
            stack.Children.Add(rowStack);
        }
        return stack;
    }

    private static UIElement BuildDivider() => new Border
    {
        Height = 1,
        Background = DividerBg,
    };

    private UIElement BuildUpgradeBanner()
    {
        // The Hand cursor is set on the grid while the click handler sits on the outer wrapper.
        // The wrapper's transparent background makes the padding clickable too.
        var grid = new Grid { Background = UpgradeBg, Cursor = Cursors.Hand };
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

        var icon = new TextBlock
        {
            Text = "\uE7BF",
            FontFamily = new FontFamily("Segoe MDL2 Assets"),
            FontSize = 16,
            Foreground = PrimaryFg,
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(0, 0, 10, 0),
        };
        Grid.SetColumn(icon, 0);
        grid.Children.Add(icon);

        var copyStack = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
        copyStack.Children.Add(new TextBlock
        {
            Text = "Upgrade to Pro — $19.99",
            FontSize = 12,
            FontWeight = FontWeights.SemiBold,
            Foreground = PrimaryFg,
        });
        copyStack.Children.Add(new TextBlock
        {
            Text = "All 4 metals · 5 currencies · vault in tray",
            FontSize = 11,
            Foreground = SecondaryFg,
        });
        Grid.SetColumn(copyStack, 1);
        grid.Children.Add(copyStack);

        var chevron = new TextBlock
        {
            Text = "\uE72A",
            FontFamily = new FontFamily("Segoe MDL2 Assets"),
            FontSize = 10,
            Foreground = SecondaryFg,
            VerticalAlignment = VerticalAlignment.Center,
        };
        Grid.SetColumn(chevron, 2);
        grid.Children.Add(chevron);

        var wrapper = new Border
        {
            Background = Brushes.Transparent,  // captures hits across the banner
            Padding = new Thickness(12, 10, 12, 10),
            Child = grid,
        };
        // The banner appears only for non-Pro users, and its only action is opening the upgrade
        // page.
        wrapper.MouseLeftButtonUp += (_, _) => OpenUrl(UpgradeUrl);
        return wrapper;
    }

    private UIElement BuildFooter(IReadOnlyDictionary<MetalSeries, PriceTick> snapshot)
    {
        var grid = new Grid { Margin = new Thickness(10, 8, 10, 8) };
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

        // Casting to a nullable DateTimeOffset makes Max return null on an empty dictionary
        // instead of throwing. That null produces the dash status and no tooltip.
        var lastUpdate = snapshot.Values.Max(t => (DateTimeOffset?)t.Timestamp);
        var (statusText, statusColor) = StatusFromLastUpdate(lastUpdate);

        var statusStack = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
        statusStack.Children.Add(new Ellipse
        {
            Width = 7, Height = 7,
            Fill = new SolidColorBrush(statusColor),
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(0, 0, 6, 0),
        });
        statusStack.Children.Add(new TextBlock
        {
            Text = statusText,
            FontSize = 11,
            Foreground = SecondaryFg,
            VerticalAlignment = VerticalAlignment.Center,
            ToolTip = lastUpdate is { } t ? $"Last updated {t.ToLocalTime():g}" : null,
        });
        Grid.SetColumn(statusStack, 0);
        grid.Children.Add(statusStack);

        var actions = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };
        // Each button wraps its callback in a lambda, so the fields are read when the button is
        // clicked.
        actions.Children.Add(MakeFooterButton("\uE821", "My Vault", () => _onOpenVault()));
        actions.Children.Add(MakeFooterButton("\uE713", "Settings", () => _onOpenSettings()));
        actions.Children.Add(MakeFooterButton("\uE7E8", "Quit SpotBar", () => _onQuit()));
        Grid.SetColumn(actions, 1);
        grid.Children.Add(actions);

        return grid;
    }

    private FrameworkElement MakeFooterButton(string glyph, string tooltip, Action onClick)
    {
        var btn = new System.Windows.Controls.Button
        {
            Content = new TextBlock
            {
                Text = glyph,
                FontFamily = new FontFamily("Segoe MDL2 Assets"),
                FontSize = 14,
                Foreground = SecondaryFg,
            },
            ToolTip = tooltip,
            Background = Brushes.Transparent,
            BorderBrush = Brushes.Transparent,
            Cursor = Cursors.Hand,
            Padding = new Thickness(6, 4, 6, 4),
            Margin = new Thickness(2, 0, 0, 0),
            Focusable = false,
        };
        btn.Click += (_, _) => onClick();
        return btn;
    }

    private static (string text, WinColor color) StatusFromLastUpdate(DateTimeOffset? lastUpdate)
    {
        // The timestamp is used only for this null check. Otherwise the status depends solely on
        // the current New York time.
        if (lastUpdate is null) return ("—", SecondaryFg.Color);
        // America/New_York is the IANA id; FindSystemTimeZoneById accepts IANA on
        // .NET 6+/.NET 8 (which is what SpotBar.Windows targets).
        var ny = TimeZoneInfo.FindSystemTimeZoneById("America/New_York");
        var now = TimeZoneInfo.ConvertTime(DateTimeOffset.UtcNow, ny);
        // Markets count as closed from Friday 17:00 through Sunday 17:59 New York time. For
        // example, Friday 16:59 gives Live, Friday 17:00 gives Markets closed, Saturday is always
        // closed, and Sunday 18:00 is Live again.
        var isWeekend = now.DayOfWeek switch
        {
            DayOfWeek.Friday => now.Hour >= 17,
            DayOfWeek.Sunday => now.Hour < 18,
            _ => now.DayOfWeek == DayOfWeek.Saturday,
        };
        return isWeekend ? ("Markets closed", SecondaryFg.Color)
                         : ("Live", UpBrush.Color);
    }

    private static void OpenUrl(Uri url)
    {
        try
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
            {
                FileName = url.ToString(),
                UseShellExecute = true,
            });
        }
        catch { /* shell failure is non-fatal */ }
    }
}
