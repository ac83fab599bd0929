/*
 * Keeps one module per registration type in a static map, calls its OnRegister hook on
 * registration and OnGameInitialized on every module when OnFinishLoading runs, and disposes
 * modules on removal. Modules are keyed by the type argument T, not by their runtime type, so a
 * module must be fetched and removed through the same type it was registered with.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Alvario.Modules.Core
{
  public static class ModuleManager
  {
    private static readonly Dictionary<Type, IModule> Modules = new Dictionary<Type, IModule>();

    public static T RegisterModule<T>(T module) where T : IModule
    {
      try
      {
        // A second registration for the same T throws here; the catch only logs it, so OnRegister
        // is skipped and the passed module is still returned. If OnRegister throws, the module
        // stays in the map.
        Modules.Add(typeof(T), module);
        module.OnRegister();
        Debug.Log("Registered: " + typeof(T));
      }
      catch (Exception e)
      {
        Debug.LogWarning("Module cannot be registered! " + e);
      }

      return module;
    }

    public static T GetModule<T>() where T : IModule
    {
      try
      {
        IModule module;
        Modules.TryGetValue(typeof(T), out module);

        // A missing key leaves module null, so for class types the cast yields null instead of
        // throwing.
        return (T)module;
      }
      catch (Exception)
      {
        throw;
      }
    }

    public static void UnregisterModule<T>() where T : IModule
    {
      IModule module;
      if (Modules.TryGetValue(typeof(T), out module))
      {
        Debug.Log("Unregistering " + module);
        module.Dispose();
        Modules.Remove(typeof(T));
      }
    }

    public static void UnregisterAllModules()
    {
      var types = Modules.Keys.ToArray();

      Debug.Log("Unregistering all modules");

      // Walks a snapshot of the keys from last to first, disposing each module before removing it;
      // the snapshot is what allows removal during the loop.
      for (var i = types.Length - 1; i >= 0; i--)
      {
        Modules[types[i]].Dispose();
        Modules.Remove(types[i]);
      }
      Modules.Clear();
    }

    public static void OnFinishLoading()
    {
      foreach (var module in Modules)
      {
        module.Value.OnGameInitialized();
      }
    }
  }
}
