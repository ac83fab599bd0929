/*
 * Holds one pending terrain change at cell (x, y) until the server answers. A confirmation commits
 * the new id through PathManager, and a cancellation rolls back that cell.
 */
using GalsaNia.Quatatia.CardParts;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Park;
using UnityEngine;

namespace Galsania.Quatatia.Modules.Paths.DataTransfer {
  public class TerrainChange : IServerDataChangeConfirm {
    private PathManager _path;
    private int _newId;
    private int _x;
    private int _y;
    public TerrainChange(int newId, int x, int y, PathManager path) {
      _path = path;
      _newId = newId;
      _x = x;
      _y = y;
    }

    public void ServerConfirmed() {
     _path.ServerCommitTerrain(_newId, _x, _y);
    }

    public void ServerCanceled() {
      _path.RollbackTerrain(_x, _y);
    }
  }

}
