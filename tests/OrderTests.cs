/*
 * Covers order entry and order history through the staff windows, relying on seeded users,
 * services and orders. Forming an order must insert the order row and one join row per chosen
 * service, advance the next id on the form and write a barcode PDF. A missing client or service
 * must stop the save. History must list every order, combine the user and service filters, and
 * print a selected order with its total.
 */
using System;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Avalonia.VisualTree;
using dmeo040225.Models;
using Xunit;

namespace dmeo040225.Tests;

public class OrderTests
{
    [AvaloniaFact]
    public void SellerFormsAnOrderWithItsServicesAndBarcodePdf()
    {
        var main = Helpers.LogIn("seller", "seller");
        main.Owned<SellerWindow>().Click("Сформировать заказ");
        var form = main.Owned<SellerWindow>().Owned<NewOrder>();
        int id;
        // The program chooses ids, so the expected id is the current maximum plus one, read before
        // saving.
        using (var db = new DatabaseContext())
            id = db.Orders.Max(o => o.Id) + 1;
        Assert.Equal(id.ToString(), form.OrderIdTextBox.Text);

        form.PeriodTextBox.Text = "45";
        form.OrderClientComboBox.SelectedItem = "Иванов Иван Иванович";
        form.OrderServicesListBox.SelectedItems!.Add("Инструктор");
        form.OrderServicesListBox.SelectedItems.Add("Прокат шлема");
        form.Click("Сформировать заказ");

        using (var db = new DatabaseContext())
        {
            var order = db.Orders.Single(o => o.Id == id);
            // The code is the id, a slash, and today's date as dd.MM.yyyy.
            Assert.Equal($"{id}/{DateTime.Now:dd.MM.yyyy}", order.Code);
            Assert.Equal("Открыт", order.Status);
            Assert.Equal(45, order.Prokattime);
            Assert.Equal(Helpers.UserOf("client").Id, order.UserId);
            var services = db.OrdersServices.Where(os => os.OrderId == id)
                .Join(db.Services, os => os.ServiceId, s => s.Id, (os, s) => s.Name).OrderBy(n => n);
            Assert.Equal(new[] { "Инструктор", "Прокат шлема" }, services);
        }
        // After saving, the form already shows the id for the next order.
        Assert.Equal((id + 1).ToString(), form.OrderIdTextBox.Text);
        // The barcode text is the id, today as ddMMyy, the rental minutes and six more digits; id
        // 4 with 45 minutes reads 4, six date digits, 45, then six digits.
        Assert.Matches($@"^{id}{DateTime.Now:ddMMyy}45\d{{6}}$", Helpers.ReadOrderPdf(id).Trim());
        main.Close();
    }

    [AvaloniaFact]
    public void WithoutClientOrServiceNoOrderIsSaved()
    {
        int count()
        {
            using var db = new DatabaseContext();
            return db.Orders.Count();
        }
        var before = count();
        // The form is opened on its own, without a logged-in staff window.
        var form = new NewOrder();
        form.Show();
        Assert.Contains("Выберите клиента!", Helpers.CaptureConsole(() => form.Click("Сформировать заказ")));
        form.OrderClientComboBox.SelectedItem = "Иванов Иван Иванович";
        Assert.Contains("Выберите хотя бы одну услугу!", Helpers.CaptureConsole(() => form.Click("Сформировать заказ")));
        Assert.Equal(before, count());
        form.Close();
    }

    [AvaloniaFact]
    public void ShiftSeniorOpensTheOrderFormAndGetOrderWindow()
    {
        var main = Helpers.LogIn("senior", "senior");
        var senior = main.Owned<OlderWindow>();
        senior.Click("Сформировать заказ");
        // Owned throws unless exactly one such window opened, and that is the check here.
        senior.Owned<NewOrder>().Close();
        senior.Click("Принять товар");
        senior.Owned<GetOrderWindow>();
        main.Close();
    }

    [AvaloniaFact]
    public void OrderHistoryListsFiltersAndPrintsAnOrderWithItsTotal()
    {
        var main = Helpers.LogIn("seller", "seller");
        main.Owned<SellerWindow>().Click("История заказов");
        var history = main.Owned<SellerWindow>().Owned<HistoryOrdersWindow>();
        string[] Shown() => history.ListBoxHistory.Items.Cast<HistoryOrdersWindow.OrderPresenter>().Select(o => o.Code).ToArray();
        using (var db = new DatabaseContext())
            Assert.Equal(db.Orders.Count(), Shown().Length);
        var second = history.ListBoxHistory.Items.Cast<HistoryOrdersWindow.OrderPresenter>().Single(o => o.Id == 2);
        Assert.Equal(("2/05.12.2026", "Открыт"), (second.Code, second.Status));
        // Names are compared in the presenter's order, not sorted.
        Assert.Equal(new[] { "Прокат сноуборда", "Инструктор" }, second.ServicesNames);
        Helpers.WaitUntil(() => history.TimerText.Text?.StartsWith("Осталось: ") == true);

        history.FilterComboboxUsers.SelectedItem = "Сидоров Пётр Николаевич";
        // A filter applies as soon as it is set; the user and service filters combine, and
        // clearing the user filter with index -1 leaves only the service filter.
        Assert.Equal(new[] { "3/08.12.2026" }, Shown());
        history.FilterComboboxUsers.SelectedItem = "Иванов Иван Иванович";
        history.FilterComboboxServices.SelectedItem = "Прокат лыж";
        Assert.Equal(new[] { "1/01.12.2026" }, Shown());
        history.FilterComboboxUsers.SelectedIndex = -1;
        Assert.Equal(new[] { "1/01.12.2026", "3/08.12.2026" }, Shown());

        history.FilterComboboxServices.SelectedItem = "Инструктор";
        history.ListBoxHistory.SelectedItem = second;
        // Running jobs lets the list create the container for the selected item before its visuals
        // are searched.
        Dispatcher.UIThread.RunJobs();
        var item = history.ListBoxHistory.ContainerFromItem(second)!;
        // The print command is in the context menu of a Border inside the item container, and that
        // menu holds exactly one MenuItem.
        var menu = item.GetVisualDescendants().OfType<Border>().First(b => b.ContextMenu != null).ContextMenu!;
        menu.Items.OfType<MenuItem>().Single().RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
        var pdf = Helpers.ReadOrderPdf(2);
        Assert.Contains("Код заказа: 2/05.12.2026", pdf);
        Assert.Contains("ФИО пользователя: Иванов Иван Иванович", pdf);
        Assert.Contains("Услуги: Прокат сноуборда Инструктор", pdf);
        // The total is checked against the seeded costs of the order's two services.
        Assert.Contains("Итоговая сумма: 1700", pdf);
        main.Close();
    }
}
