/*
 * Defines the contract for input modes that place objects. Such a mode exposes the cells it
 * occupies, can be flipped, and takes the server's confirm or cancel of a data change.
 */
using System.Collections.Generic;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Game;

namespace GalsaNia.Quatatia.Input.Scripts
{
    [System.Flags]
    public enum PlacementButtonTypes
    {
        Confirm = 1,
        Cancel = 2,
        Move = 4,
        Flip = 8,
        MassPlacement = 16,
        /// <summary>
        /// All is 4095, which sets every bit from 1 to 2048. It covers the five named buttons
        /// (together 31) and seven unnamed bits.
        /// </summary>
        All = 4095
    }

    public interface IPlacementInputMode : IInputMode, IServerDataChangeConfirm
    {
        IEnumerable<Cell> OccupiedCells { get; }

        void Flip();
    }

    public interface IServerDataChangeConfirm
    {
        void ServerConfirmed();

        void ServerCanceled();
    }
}
