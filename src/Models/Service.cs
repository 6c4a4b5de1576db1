/*
 * Entity for the services table; cost is stored as text, so any sum must parse it first.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace dmeo040225.Models;

[Table("services")]
public partial class Service
{
    [Key]
    [Column("id")]
    public int Id { get; set; }

    [Column("name")]
    public string Name { get; set; } = null!;

    [Column("cost")]
    public string Cost { get; set; } = null!;
}
