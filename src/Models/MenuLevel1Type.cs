/*
 * Declares a two-valued Single or Multiple kind.
 */
using System;

namespace lanlaLor.Models
{
    /// <summary>
    /// Single is zero, so an unassigned field of this type defaults to it.
    /// </summary>
    public enum MenuLevel1Type { Single=0, Multiple=1 };
}
