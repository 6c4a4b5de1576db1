/*
 * Runs a window for creating rental orders. The constructor fills the client combo box with user
 * Fio values and the service list with service names from the database, shows the next order id,
 * and subscribes to the shared TimerService for the countdown text and for closing the window when
 * time expires. OnClosed removes both handlers. The create button takes the next id, checks that a
 * client and at least one service are chosen, and saves the order. It then saves one link row per
 * service, refreshes the shown id and writes a PDF with a Code 128 barcode to the desktop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Interactivity;
using dmeo040225.Models;
using dmeo040225.Services;
using ZXing;
using ZXing.Common;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;
using PdfSharpCore.Pdf;
using PdfSharpCore.Drawing;

namespace dmeo040225
{
    public partial class NewOrder : Window
    {
        public List<string> OrderServicesList { get; }
        public List<string> OrderClientsList { get; }
        
        public NewOrder()
        {
            InitializeComponent();
            LoadOrderId();
            using (DatabaseContext context = new DatabaseContext())
            {
                OrderClientsList = context.Users.Select(it => it.Fio).ToList();
                OrderClientComboBox.ItemsSource = OrderClientsList;
                
                OrderServicesList = context.Services.Select(it => it.Name).ToList();
                OrderServicesListBox.ItemsSource = OrderServicesList;
                // These handlers are attached to a singleton that outlives the window, so OnClosed
                // must detach them, or the closed window would keep receiving ticks.
                TimerService.Instance.TimeUpdated += UpdateTimerText;
                TimerService.Instance.TimerExpired += LogoutUser;
            }
        }
        
        private void UpdateTimerText(TimeSpan time)
        {
            // The colon is escaped because it is a literal in a custom TimeSpan format; 90 seconds
            // shows as "01:30".
            TimerText.Text = $"Осталось: {time:mm\\:ss}";
        }

        private void LogoutUser()
        {
            Close();
        }

        private void Back_OnClick(object? sender, RoutedEventArgs e)
        {
            Close();
        }
        
        protected override void OnClosed(EventArgs e)
        {
            TimerService.Instance.TimeUpdated -= UpdateTimerText;
            TimerService.Instance.TimerExpired -= LogoutUser;
            base.OnClosed(e);
        }

        private void LoadOrderId()
        {
            using (DatabaseContext context = new DatabaseContext())
            {
                // Max on an empty sequence of ints throws, so the Any check makes an empty table
                // give 0 and the first order id 1.
                int lastOrderId = context.Orders.Any() ? context.Orders.Max(order => order.Id) : 0;
                
                int nextOrderId = lastOrderId + 1;
                OrderIdTextBox.Text = nextOrderId.ToString();
            }
        }

        private void CreateOrderButton_OnClick(object? sender, RoutedEventArgs e)
        {
            using (DatabaseContext context = new DatabaseContext())
            {
                // The id is computed again at click time instead of read from OrderIdTextBox, so
                // an edit to the text box has no effect.
                int lastOrderId = context.Orders.Any() ? context.Orders.Max(order => order.Id) : 0;
                int newOrderId = lastOrderId + 1;

                // An order id of 7 gives "7/" followed by the current date as day.month.year.
                string orderCode = $"{newOrderId}/{DateTime.Now:dd.MM.yyyy}";
                // An empty or non-numeric period is stored as 0 rather than stopping the order.
                int rentalPeriod = int.TryParse(PeriodTextBox.Text, out int period) ? period : 0;

                string? selectedClientFio = OrderClientComboBox.SelectedItem as string;
                if (string.IsNullOrEmpty(selectedClientFio))
                {
                    Console.WriteLine("Выберите клиента!");
                    return;
                }

                User? selectedUser = context.Users.FirstOrDefault(it => it.Fio == selectedClientFio);
                if (selectedUser == null)
                {
                    Console.WriteLine("Ошибка: клиент не найден!");
                    return;
                }

                // The items are plain strings because the list box is bound to OrderServicesList.
                List<string> selectedServices = OrderServicesListBox.SelectedItems.Cast<string>().ToList();

                if (selectedServices.Count == 0)
                {
                    Console.WriteLine("Выберите хотя бы одну услугу!");
                    return;
                }

                // Services are matched by name, so every service whose Name equals a selected
                // entry is linked.
                List<Service> selectedServiceObjects = context.Services
                    .Where(s => selectedServices.Contains(s.Name))
                    .ToList();

                Order order = new Order
                {
                    Id = newOrderId,
                    Code = orderCode,
                    Orderdata = DateTime.Now,
                    Ordertime = TimeOnly.FromDateTime(DateTime.Now),
                    UserId = selectedUser.Id,
                    Status = "Открыт",
                    Prokattime = rentalPeriod
                };
                
                context.Orders.Add(order);
                // The order is saved first so that its row exists before the OrdersService link
                // rows that point to it are added.
                context.SaveChanges();

                foreach (var service in selectedServiceObjects)
                {
                    OrdersService ordersService = new OrdersService
                    {
                        OrderId = order.Id,
                        ServiceId = service.Id
                    };
                    context.OrdersServices.Add(ordersService);
                }

                context.SaveChanges();
                // Refreshes the displayed id so it shows the value the next order will get.
                LoadOrderId();
                Console.WriteLine("Заказ создан");
                GenerateBarcodeAndSavePdf(newOrderId, DateTime.Now, rentalPeriod);
            }
        }
        
        public void GenerateBarcodeAndSavePdf(int orderId, DateTime orderDate, int rentalPeriod)
        {
            Random rand = new Random();
            // Builds six random decimal digits, each in the range 0 to 9.
            string randomNumbers = string.Concat(Enumerable.Range(0, 6).Select(_ => rand.Next(0, 10).ToString()));

            // The fields are joined with no separators. For example, id 7 and period 3 give "7",
            // then the six ddMMyy digits, then "3", then the six random digits.
            string data = $"{orderId}{orderDate:ddMMyy}{rentalPeriod}{randomNumbers}";

            var barcodeWriter = new BarcodeWriterPixelData
            {
                Format = BarcodeFormat.CODE_128,
                Options = new EncodingOptions
                {
                    Height = 229, Width = 350, Margin = 0
                }
            };

            // Returns raw pixel data at 350 by 229 pixels with no quiet-zone margin.
            var barcodePixelData = barcodeWriter.Write(data);

            using (var image = new Image<Rgba32>(barcodePixelData.Width, barcodePixelData.Height))
            {
                image.Mutate(ctx =>
                {
                    for (int y = 0; y < barcodePixelData.Height; y++)
                    {
                        for (int x = 0; x < barcodePixelData.Width; x++)
                        {
                            // Pixels holds four bytes per pixel, so the index is scaled by 4. Only
                            // the first byte is read and copied into all three colour channels,
                            // which is enough for black and white bars.
                            byte pixel = barcodePixelData.Pixels[(y * barcodePixelData.Width + x) * 4];
                            image[x, y] = new Rgba32(pixel, pixel, pixel, 255);
                        }
                    }
                });
                using (var ms = new MemoryStream())
                {
                    image.SaveAsPng(ms);
                    ms.Position = 0;
                    using (PdfDocument document = new PdfDocument())
                    {
                        PdfPage page = document.AddPage();
                        XGraphics gfx = XGraphics.FromPdfPage(page);

                        // FromStream takes a factory, and each call gets a new stream over a copy
                        // of the PNG bytes.
                        using (XImage xImage = XImage.FromStream(() => new MemoryStream(ms.ToArray())))
                        {
                            // The barcode is scaled down to 150 by 50 points at the top left. The
                            // encoded text is written just below it at y 70.
                            gfx.DrawImage(xImage, 10, 10, 150, 50);
                            gfx.DrawString(data, new XFont("Arial", 10), XBrushes.Black, new XPoint(10, 70));

                            // The file is named by order id and saved to the current user's
                            // desktop folder.
                            string pdfPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), $"Order_{orderId}.pdf");
                            document.Save(pdfPath);
                            Console.WriteLine("PDF сохранен: " + pdfPath);
                        }
                    }
                }
            }
        }
    }
}
