/*
 * Entity mapped to the orders table, one row per rental order with its code, date and time,
 * client, status and rental length.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace dmeo040225.Models;

[Table("orders")]
public partial class Order
{
    /// <summary>
    /// The database does not generate ids, so code that inserts an order must choose the id itself.
    /// </summary>
    [Key]
    [Column("id")]
    [DatabaseGenerated(DatabaseGeneratedOption.None)]
    public int Id { get; set; }

    [Column("code")]
    public string Code { get; set; } = null!;

    [Column("orderdata", TypeName = "timestamp without time zone")]
    public DateTime Orderdata { get; set; }

    [Column("ordertime")]
    public TimeOnly Ordertime { get; set; }

    [Column("user_id")]
    public int UserId { get; set; }

    [Column("status")]
    public string Status { get; set; } = null!;

    [Column("prokattime")]
    public int Prokattime { get; set; }
}
