/*
 * Bus message that carries one Cell together with the sender passed to MessageBase.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Messages;

public class SmoothFocusMessage : MessageBase
{
    private readonly Cell _cell;

    public SmoothFocusMessage(Cell cell, object sender) : base(sender)
    {
        this._cell = cell;
    }

    public Cell Cell
    {
        get { return this._cell; }
    }
}
