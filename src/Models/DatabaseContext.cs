/*
 * Entity Framework Core context exposing the five tables as sets; each new instance connects to a
 * local PostgreSQL database through Npgsql.
 */
using Microsoft.EntityFrameworkCore;

namespace dmeo040225.Models;

public partial class DatabaseContext : DbContext
{
    public virtual DbSet<Order> Orders { get; set; }

    public virtual DbSet<OrdersService> OrdersServices { get; set; }

    public virtual DbSet<Role> Roles { get; set; }

    public virtual DbSet<Service> Services { get; set; }

    public virtual DbSet<User> Users { get; set; }

    /// <summary>
    /// Options are set here, so a context is created with no constructor arguments.
    /// </summary>
    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        => optionsBuilder.UseNpgsql("Host=localhost;Database=dmeo040225;Username=dmeo040225;Password=dmeo040225");
}
