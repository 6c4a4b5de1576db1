/*
 * Entity for the users table, holding identity, credentials, photo path and the outcome of the
 * latest login attempt, with Role loaded through the role_id foreign key.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace dmeo040225.Models;

[Table("users")]
public partial class User
{
    [Key]
    [Column("id")]
    public int Id { get; set; }

    [Column("role_id")]
    public int RoleId { get; set; }

    [Column("fio")]
    public string Fio { get; set; } = null!;

    [Column("login")]
    public string Login { get; set; } = null!;

    [Column("password")]
    public string Password { get; set; } = null!;

    [Column("photopath")]
    public string Photopath { get; set; } = null!;

    /// <summary>
    /// Nullable, so a user may have no recorded login time.
    /// </summary>
    [Column("lastlogin", TypeName = "timestamp without time zone")]
    public DateTime? Lastlogin { get; set; }

    [Column("logorno")]
    public bool Logorno { get; set; }

    [ForeignKey("RoleId")]
    public virtual Role Role { get; set; } = null!;
}
