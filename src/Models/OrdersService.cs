/*
 * Join row linking one order to one service; an order with several services has several rows here.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace dmeo040225.Models;

[Table("orders_services")]
public partial class OrdersService
{
    [Key]
    [Column("id")]
    public int Id { get; set; }

    [Column("order_id")]
    public int OrderId { get; set; }

    [Column("service_id")]
    public int ServiceId { get; set; }
}
