/*
 * Derives the rim, inner and spot cells from the owner's local cells through a TileChunk. The
 * results are cached until the owner's spatial StateRevision changes.
 */
namespace GalsaNia.Core.Game.Entities.Modules {
  public class BorderModule : IGameEntityModule {

    #region Constructors

    public BorderModule() {
      InstanceCount ++;
    }

    ~BorderModule() {
      InstanceCount --;
    }

    #endregion // Constructors

    #region Members

    public static int InstanceCount;
    public GameEntity Owner { get; set; }
    // Cache validation
    private int _spatialRevision = -1;
    private TileChunk _chunk;
    private CellSet _rimCells;
    private CellSet _innerCells;
    private Cell _localCenterCell;

    private CellSet _spotCells;
    #endregion // Members


    public TileChunk GetChunk() {
      ValidateChunk();
      // Returns a clone, so callers cannot change the cached chunk. The CellSet properties return
      // the cached sets themselves.
      return _chunk.clone();
    }

    #region Implementation
    private void ValidateChunk() {
      // Needs Owner and Owner.Spatial to be set; it is called on every property read.
      if (_spatialRevision != Owner.Spatial.StateRevision) RecreateChunk();
    }

    private void RecreateChunk() {
      _chunk = TileChunk.buildFromSet(Owner.Spatial.LocalCells);
      _rimCells = _chunk.getRimCells();
      _innerCells = _chunk.getInnerCells();
      _spotCells = _chunk.getSpotCells(false);
      // Takes the barycenter of the inner cells and then picks the inner cell closest to that
      // point.
      _innerCells.CalcBarycenter(out var xOf, out var yOf);
      _localCenterCell = _innerCells.GetClosest(xOf, yOf);

      // Recorded last, after every cached value has been rebuilt.
      _spatialRevision = Owner.Spatial.StateRevision;
    }

    public CellSet InnerCells {
      get {
        ValidateChunk();
        return _innerCells;
      }
    }

    public CellSet SpotCells {
      get {
        ValidateChunk();
        return _spotCells;
      }
    }

    public CellSet RimCells {
      get {
        ValidateChunk();
        return _rimCells;
      }
    }
    #endregion // Implementation
  }
}
