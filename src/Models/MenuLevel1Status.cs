/*
 * Declares a two-valued Collapse or Expand state.
 */
namespace lanlaLor.Models
{
    /// <summary>
    /// Collapse is zero, so it is the enum's default value.
    /// </summary>
    public enum MenuLevel1Status { Collapse = 0, Expand = 1 };
}
