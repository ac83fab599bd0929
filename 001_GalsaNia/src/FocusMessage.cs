using GalsaNia.Core.Game;
using GalsaNia.Core.Messages;

/// <summary>
/// Carries the cell the camera jumps to at once.
/// </summary>
public class FocusMessage : MessageBase
{
    private readonly Cell _cell;

    public FocusMessage(Cell cell, object sender) : base(sender)
    {
        this._cell = cell;
    }

    public Cell Cell
    {
        get { return this._cell; }
    }
}
