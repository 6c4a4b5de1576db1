/*
 * Shows a history of orders in a list window, lets the user narrow it by user name and by service,
 * and writes the selected order to a PDF on the desktop. The constructor loads every order once,
 * with its user name and services, into an in-memory list. DisplayOrders rebuilds the bound
 * collection from that list each time a filter changes. The window follows a shared timer's
 * countdown and closes itself when the timer expires.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace dmeo040225;

public partial class HistoryOrdersWindow : Window
{
    /// <summary>
    /// Bound as the list box's ItemsSource, so Clear and Add in DisplayOrders update the list on
    /// screen directly.
    /// </summary>
    private ObservableCollection<Models.Order> Orders = new ObservableCollection<Models.Order>();
    private List<Models.Service> dataSourceServices;
    /// <summary>
    /// The full, unfiltered set built once in the constructor; filtering reads from it and never
    /// changes it.
    /// </summary>
    private List<OrderPresenter> dataSourceOrders;

    /// <summary>
    /// An order copied field by field, plus the user's name and the services linked to it, so the
    /// list and the PDF need no further database lookups.
    /// </summary>
    public class OrderPresenter : Models.Order
    {
        public string UserFio;

        public List<Models.Service> Services { get; set; } = new List<Models.Service>();
        public ObservableCollection<string> ServicesNames { get; set; } = new ObservableCollection<string>();
    }

    public HistoryOrdersWindow()
    {
        InitializeComponent();

        // Each table is read fully into memory and the joins run as LINQ to Objects, so the
        // context can be disposed once this block ends.
        using (var context = new Models.DatabaseContext())
        {
            dataSourceServices = context.Services.ToList();
            var users = context.Users.ToList();
            var ordersServices = context.OrdersServices.ToList();
            dataSourceOrders = context.Orders.ToList().Select(order =>
            {
                // A service belongs to an order when any link row pairs that order's Id with the
                // service's Id. An order with no links gets an empty list.
                var services = dataSourceServices
                    .Where(s => ordersServices.Any(os => os.OrderId == order.Id && os.ServiceId == s.Id)).ToList();
                return new OrderPresenter()
                {
                    Id = order.Id,
                    Code = order.Code,
                    Orderdata = order.Orderdata,
                    Ordertime = order.Ordertime,
                    UserId = order.UserId,
                    Status = order.Status,
                    Prokattime = order.Prokattime,
                    UserFio = users.First(u => u.Id == order.UserId).Fio,
                    Services = services,
                    ServicesNames = new ObservableCollection<string>(services.Select(s => s.Name))
                };
            }).ToList();

            ListBoxHistory.ItemsSource = Orders;
            // Distinct lists each name once, even when that user has several orders.
            FilterComboboxUsers.ItemsSource = dataSourceOrders.Select(order => order.UserFio).Distinct().ToList();
            FilterComboboxServices.ItemsSource = dataSourceServices.Select(service => service.Name).ToList();
            DisplayOrders();
            // These subscriptions are removed in OnClosed. Otherwise the shared timer instance
            // would keep this window referenced and keep calling it.
            Services.TimerService.Instance.TimeUpdated += UpdateTimerText;
            Services.TimerService.Instance.TimerExpired += LogoutUser;
        }
    }


    public void DisplayOrders()
    {
        var filtered = dataSourceOrders;

        Orders.Clear();
        
        // SelectionBoxItem is null until something is chosen, so each filter applies only after a
        // selection is made. When both are set, an order must pass both filters.
        if (FilterComboboxUsers.SelectionBoxItem != null)
        {
            filtered = dataSourceOrders.Where(u => u.UserFio == FilterComboboxUsers.SelectionBoxItem.ToString()).ToList();
        }

        if (FilterComboboxServices.SelectionBoxItem != null)
        {
            string selectedServiceName = FilterComboboxServices.SelectionBoxItem.ToString();
            filtered = filtered
                .Where(o => o.Services.Any(s => s.Name == selectedServiceName))
                .ToList();
        }
        
        foreach (var i in filtered)
        {
            Orders.Add(i);
            
        }
    }
    
    private void FilterComboboxUsers_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        DisplayOrders();
    }

    private void FilterComboboxServices_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        DisplayOrders();
    }

    private void Back_OnClick(object sender, RoutedEventArgs e)
    {
        Close();
    }

    private void UpdateTimerText(TimeSpan time)
    {
        // The escaped colon is a literal separator in the TimeSpan format, so 90 seconds shows as
        // 01:30.
        TimerText.Text = $"Осталось: {time:mm\\:ss}";
    }

    private void LogoutUser()
    {
        Close();
    }

    protected override void OnClosed(EventArgs e)
    {
        Services.TimerService.Instance.TimeUpdated -= UpdateTimerText;
        Services.TimerService.Instance.TimerExpired -= LogoutUser;
        base.OnClosed(e);
    }

    private void FormOrder_OnClick(object sender, RoutedEventArgs e)
    {
        if (ListBoxHistory.SelectedItem is OrderPresenter order)
        {
            // Each Cost must hold an integer string, because int.Parse throws otherwise. For
            // example, costs "100" and "250" give 350. The names become "A B ", with a trailing
            // space.
            int totalPrice = 0;
            string serviceNames = "";
            foreach (var service in order.Services)
            {
                totalPrice += int.Parse(service.Cost);
                serviceNames += service.Name + " ";
            }

            // Формируем PDF
            using (var document = new PdfSharpCore.Pdf.PdfDocument())
            {
                var page = document.AddPage();
                var gfx = PdfSharpCore.Drawing.XGraphics.FromPdfPage(page);
                var font = new PdfSharpCore.Drawing.XFont("Arial", 14);

                // Строки с данными о заказе
                var orderLines = new List<string>
                {
                    $"Дата заказа: {order.Orderdata}",
                    $"ID пользователя: {order.UserId}",
                    $"Код заказа: {order.Code}",
                    $"ФИО пользователя: {order.UserFio}",
                    $"Время заказа: {order.Ordertime}",
                    $"Услуги: {serviceNames}",
                    $"Итоговая сумма: {totalPrice}",
                  
                };

                // The seven lines are drawn at y = 50, 70, … up to 170 points from the top.
                double xPosition = 50;  // Начальная позиция по оси X (слева)
                double yPosition = 50;  // Начальная позиция по оси Y (сверху)
                double lineHeight = 20;  // Высота строки

                // Добавляем текст построчно
                foreach (var line in orderLines)
                {
                    gfx.DrawString(line, font, PdfSharpCore.Drawing.XBrushes.Black, new PdfSharpCore.Drawing.XPoint(xPosition, yPosition));
                    yPosition += lineHeight; // Перемещаем на следующую строку
                }
                    
                // The file name depends only on the order Id, so exporting the same order again
                // targets the same path.
                string path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), $"Order_{order.Id}.pdf");
                document.Save(path);
                Console.WriteLine("PDF сохранен: " + path);
            }
            

        }
        
    }
}
