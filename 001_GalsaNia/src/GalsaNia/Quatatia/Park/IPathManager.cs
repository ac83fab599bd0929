using GalsaNia.Core.Application;
using GalsaNia.Core.Game;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.ValueObjects;
using System.Collections.Generic;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Park {
/// <summary>
/// Manages the complete park powerpath data.
/// </summary>
public interface IPathManager {
    /// <summary>
    /// Path card id and terrain id are both read per cell. GetTerrainId also has an overload taking
    /// a card id.
    /// </summary>
    int GetPathCardId(Cell cell);

    int GetTerrainId(Cell cell);

    int GetTerrainId(int cardId);

    /// <summary>
    /// Returns true if the given cell is blocked for power path laying.
    /// </summary>
    /// <param name="cell">Cell to inspect.</param>
    /// <returns>Returns true if the given cell is blocked for power path laying.</returns>
    bool IsBlocked(Cell cell);

    /// <summary>
    /// Sets the PreviewPath for all given cells.
    /// </summary>
    /// <param name="cells">Cells that are to be changed.</param>
    /// <param name="cardId">Incoming casrid.</param>
    void SetPathPreview(IEnumerable<Cell> cells, int cardId);

    /// <summary>
    /// Resets the previewed cells to the actual values.
    /// </summary>
    /// <param name="cells">Cells to be changed.</param>
    /// <param name="cardId">Incoming cardId.</param>
    void ResetPathPreview(IEnumerable<Cell> cells, int cardId);

    /// <summary>
    /// Sets the new terrain values for all the given cells.
    /// </summary>
    /// <param name="cells">Terrain cells to be changed.</param>
    /// <param name="terrainType">Incoming terrain type.</param>
    void SetTerrainPreview(IEnumerable<Cell> cells, int terrainType);

    /// <summary>
    /// Resets the previewed terrains to the actual values.
    /// </summary>
    /// <param name="cells">Cells to be changed.</param>
    /// <param name="terrainType">Incoming terrain type.</param>
    void ResetTerrainPreview(IEnumerable<Cell> cells, int terrainType);

    /// <summary>
    /// Commits the changes of the given cells to the main GameObject.
    /// </summary>
    /// <param name="cells">Cells to be changed.</param>
    /// <param name="placement">Placement managed caller.</param>
    void CommitPathNetworkChanges(IEnumerable<Cell> cells, IPlacementInputMode placement);

    /// <summary>
    /// Commits the changes of the given cells to the main GameObject.
    /// </summary>
    void CommitTerrainChanges(IEnumerable<Cell> cells, IPlacementInputMode placement = null, bool free = false);

    /// <summary>
    /// Resizes the underlying cell arrays to the new extends.
    /// </summary>
    /// <param name="cell_x">Incoming horizontal cell coordinate base.</param>
    /// <param name="cell_y">Incoming vertical cell coordinate base.</param>
    /// <param name="cell_width">Incoming horizontal cell count.</param>
    /// <param name="cell_height">Incoming vertical cell count.</param>
    void ResizePark(int cell_x, int cell_y, int cell_width, int cell_height);

    /// <summary>
    /// Sets up the complete path network and terrains.
    /// </summary>
    /// <param name="cell_x">Incoming horizontal cell coordinate base.</param>
    /// <param name="cell_y">Incoming vertical cell coordinate base.</param>
    /// <param name="cell_width">Incoming horizontal cell count.</param>
    /// <param name="cell_height">Incoming vertical cell count.</param>
    System.Collections.IEnumerator HandleCompletePark(VOSortedPaths paths, VOSortedTerrains terrains, int cell_x, int cell_y, int cell_width, int cell_height);

    /// <summary>
    /// Attachment templates are set and read back as a collection.
    /// </summary>
    void SetTemplates(IEnumerable<VOAttachementTemplate> vOAttachementTemplate);

    IEnumerable<VOAttachementTemplate> GetTemplates();

    /// <summary>
    /// DeInitialize is a separate call, outside the setup methods above.
    /// </summary>
    void DeInitialize();
}
}
