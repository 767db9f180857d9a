namespace MineMex.XtuMetadata
{
  using System.Diagnostics.CodeAnalysis;
  using System.Xml.Schema;
  using global::MineMex.Common;

  /// <summary>
  /// As a struct, each assignment copies it, so setting a property on a copy leaves the original
  /// unchanged. Unset strings stay null and numbers zero.
  /// </summary>
  [SuppressMessage(
      "Microsoft.Performance",
      "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes",
      Justification = "Item is not compared")]
  public struct KnobMetadata
  {
    public string Id { get; set; }

    /// <summary>
    /// This is another way of accessing through Ids of knobs,
    /// it acts as an alternative to accessing knobs using just one Id.
    /// Formatted as: "Id1:Id2:Id3" for example "16:1:1"
    /// </summary>
    public string Ids { get; set; }

    public string Name { get; set; }

    public string Units { get; set; }

    public string FormatString { get; set; }

    public string Description { get; set; }

    public string ControlType { get; set; }

    public uint ControlId { get; set; }
    public uint ControlIds { get; set; }

    public string Category { get; set; }

    public string ShowDisabled { get; set; }

    public string Enumeration { get; set; }

    public int CategoryOrder { get; set; }

    public string Ratio { get; set; }
  }
}
