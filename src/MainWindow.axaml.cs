/*
 * An Avalonia login window that checks a typed login and password against stored users and opens a
 * window chosen by the user's role. The constructor loads a snapshot of all users and masks the
 * password box. Authorization finds the user by login, checks the password with BCrypt, saves the
 * attempt's time and outcome, and on success opens a modal window for the role. The toggle handler
 * switches the password box between masked and plain text.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using System;
using System.Collections.Generic;
using System.Linq;
using dmeo040225.Models;
using Avalonia.Media.Imaging;

namespace dmeo040225;

public partial class MainWindow : Window
{
    private bool _isPasswordVisible = false;
    private List<User> users;
    public MainWindow()
    {
        InitializeComponent();

        using (var db = new DatabaseContext())
        {
            // The users are copied into new User objects, and ToList runs the query before the
            // context is disposed.
            this.users = db.Users.Select(it => new User
            {
                Id = it.Id,
                Role = it.Role,
                Fio = it.Fio,
                Login = it.Login,
                Password = it.Password
            }).ToList();

            PasswordName.PasswordChar = '*';
        }
     }

    public class UserPresenter : User
    {
        /// <summary>
        /// The image is loaded from Photopath, taken relative to the application base directory.
        /// Any failure while loading gives null.
        /// </summary>
        private Bitmap Image
        {
            get
            {
                try
                {
  
                    string fullPath = System.IO.Path.Combine(AppContext.BaseDirectory, Photopath);
                    return new Bitmap(fullPath);
                }
                catch
                {
                    return null;
                }
            }
        }
    }

    private void Authorization(object sender, RoutedEventArgs e)
    {
        var login = LoginName.Text;
        var password = PasswordName.Text;

        using (var db = new DatabaseContext())
        {
            // If no user has this login, only a console message is written and nothing is saved.
            var user = db.Users.FirstOrDefault(it => it.Login == login);
            if (user == null)
            {
                Console.WriteLine("nah");
                return;
            }
            // A null password is checked as an empty string against the stored hash.
            if (BCrypt.Net.BCrypt.Verify(password ?? "", user.Password))
            {
                user.Lastlogin = DateTime.Now;
                user.Logorno = true;
                db.Users.Update(user); 
                db.SaveChanges();

                Console.WriteLine("Success " + user.Fio);

                // RoleId values 1 to 4 each open one window, owned by this window. Any other value
                // opens nothing, although the login was already saved.
                switch (user.RoleId)
                {
                    case 1:
                        new ClientWindow().ShowDialog(this);
                        break;
                    case 2:
                        new SellerWindow(user).ShowDialog(this);
                        break;
                    case 3:
                        new OlderWindow(user).ShowDialog(this);
                        break;
                    case 4:
                        new AdminWindow(user).ShowDialog(this);
                        break;
                }
            }
            else
            {
                // A wrong password still stamps Lastlogin, with Logorno set to false.
                user.Lastlogin = DateTime.Now;
                user.Logorno = false;
                db.Users.Update(user);
                db.SaveChanges();
                Console.WriteLine("nah");
            }
        }
    }
    
 private void TogglePasswordVisibilityClick(object sender, RoutedEventArgs e)
    {
        _isPasswordVisible = !_isPasswordVisible;

        if (_isPasswordVisible == true)
        {
            {
                // The character '\0' turns masking off, so the text shows in plain form.
                PasswordName.PasswordChar = '\0';
                TogglePasswordVisibility.Content = "Hide";
            }
        }
        else
        {
            PasswordName.PasswordChar = '•';
            TogglePasswordVisibility.Content = "Show";
        }
    }

    
    
}
