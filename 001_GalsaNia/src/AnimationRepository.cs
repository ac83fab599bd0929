/*
 * Keeps animation sets parsed from a graph, indexes their frames by name, and hands out playback
 * instances while loading texture atlases on demand under a rough memory budget. Load fills
 * _animationSets keyed by target, then FillupFrames indexes the frames into _frames.
 * GetSetInstance and GetImage request the atlases a set or frame needs. Handle later receives the
 * loaded data and assigns sprites to frames by sprite name. _availableMemory is shared by these
 * paths: a request charges a fixed guess, and Handle refunds it and charges the measured texture
 * size instead.
 */
using System;
using System.Text.RegularExpressions;
using GalsaNia.Core.Resources;
using System.Collections;
using GalsaNia.Core.Utils;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using Logger = GalsaNia.Core.Utils.Logger;

public class AnimationRepository : IResourceTypeHandler, IGraphLoader
{
    /// <summary>
    /// Charged against _availableMemory for each atlas request; Handle adds it back before charging
    /// the measured size.
    /// </summary>
    private const int TextureAtlasGuess = 4096;
    /// <summary>
    /// Subtracted once from the budget at construction: 1024*4*16 = 65,536.
    /// </summary>
    private const int GUIAtlasGuess = 1024 * 4 * 16;
    private readonly IResourceManager _resourceManager;
    private readonly Dictionary<string, AnimationSet> _animationSets;
    private readonly Dictionary<string, SetAnimationFrame> _frames;
    /// <summary>
    /// An atlas name is added before the memory check, so each atlas is requested at most once,
    /// even if its load was skipped.
    /// </summary>
    private readonly HashSet<string> _requestedAtlasses; 

    public AnimationRepository(IResourceManager resourceManager)
    {
        // System memory plus graphics memory in MB, minus 768, scaled by 128 in debug builds or
        // 256 otherwise, minus GUIAtlasGuess, clamped at zero. Example: (4096+2048-768)*256 =
        // 1,376,256, minus 65,536 gives 1,310,720.
        _availableMemory = Math.Max(0, ((SystemInfo.graphicsMemorySize + SystemInfo.systemMemorySize - 768) * (Debug.isDebugBuild ? 128 : 256)) - GUIAtlasGuess);
        _resourceManager = resourceManager;
        _animationSets = new Dictionary<string, AnimationSet>();
        _frames = new Dictionary<string, SetAnimationFrame>();
        _requestedAtlasses = new HashSet<string>();        
    }

    public IEnumerable<SetAnimationFrame> GetAnimationFramesForAtlas(string atlasname)
    {
        return _frames.Values.Where(each => each.AtlasName == atlasname);
    }

    /// <summary>
    /// An existing non-patch set is replaced only by a patch set. A second non-patch set, or
    /// anything arriving after a patch for the same target, is ignored.
    /// </summary>
    public void Load(IGraphSerializer element)
    {
        foreach(var eachSet in element.GetChildNodes("animationSet"))
        {
            var target = eachSet.GetAttribute("target", string.Empty);
            var animationSet = new AnimationSet(eachSet);

            if(!_animationSets.ContainsKey(target))
                _animationSets.Add(target, animationSet);
            else
            {
                if(!_animationSets[target].Patch && animationSet.Patch)
                {
                    // Clears the old set's frames from _frames and destroys their sprites, so
                    // FillupFrames can index the patch's frames under the same names.
                    RemoveAnimationSet(target);
                    _animationSets[target] = animationSet;
                }
            }
        }

        // Runs after all sets are stored and only adds names not yet present, so the first frame
        // indexed under a name keeps it.
        FillupFrames();
    }

    private void RemoveAnimationSet(string name)
    {
        // Frames of the set that are not in _frames are skipped. Frames whose names
        // were already taken by another set break this.
        foreach(var each in _animationSets[name].Animations.SelectMany(each => each.Frames))
        {
            SetAnimationFrame frame;
            if(!_frames.TryGetValue(each.Name, out frame))
                continue;
            if(frame.Sprite != null)
                UnityEngine.Object.Destroy(frame.Sprite);
            frame.Sprite = null;
            _frames.Remove(each.Name);
        }

        _animationSets.Remove(name);
    }

    private int _availableMemory;

    public int AvailableMemory
    {
        get
        {
            return _availableMemory;
        }
    }

    private void ConditionallyRequestAtlas(AnimationSet set)
    {
        foreach(var each in set.AtlasNames)
        {
            ConditionallyRequestAtlas(each);
        }
    }

    /// <summary>
    /// Non-lowMem atlases are skipped once the budget is zero or below, while lowMem atlases always
    /// load. Example: a budget of 2000 drops to -2096 after one request, and later non-lowMem
    /// atlases are skipped.
    /// </summary>
    private void ConditionallyRequestAtlas(string each)
    {
        if(_requestedAtlasses.Contains(each))
        {
            return;
        }
        _requestedAtlasses.Add(each);
        
        var def = _resourceManager.GetResourceDefinition(each);
        if(!def.lowMem && _availableMemory <= 0)
        {
            return;
        }

        _availableMemory -= TextureAtlasGuess;
        _resourceManager.LoadResource(each);
    }

    private void FillupFrames()
    {
        foreach(var each in _animationSets.Values.SelectMany(each => each.Animations).SelectMany(each => each.Frames))
        {
            if(!_frames.ContainsKey(each.Name))
                _frames.Add(each.Name, each);
        }
    }

    /// <summary>
    /// Accepts a sprite collection, an AssetBundle, or a TextAsset whose bytes hold a bundle.
    /// Sprites passed in directly are assigned without any memory accounting.
    /// </summary>
    public IEnumerator Handle(ResourceDefinition def, object data)
    {
        var ab = data as AssetBundle;

        var sprites = data as IEnumerable<Sprite>;
        if(sprites != null)
        {
            foreach(var each in sprites)
            {
                AssignAnimationFrameSprite(each);
            }
            yield break;
        }

        if(ab == null)
        {
            // A null data casts to null and ends the coroutine at the next check.
            var text = (TextAsset)data;

            if(text != null)
            {
                ab = AssetBundle.LoadFromMemory(text.bytes);
                // The text asset is released once its bytes have become a bundle.
                Resources.UnloadAsset(text);
                text = null;
            }
        }

        if(ab == null)
        {
            yield break;
        }

        // Refunds the guess charged when this atlas was requested.
        _availableMemory += TextureAtlasGuess;
        var texture = (Texture)ab.LoadAllAssets(typeof(Texture)).First();
        // Estimated cost at 2 bytes per pixel, divided by 1024. Example: a 2048x2048 texture costs
        // 8192.
        int textureSize = ((texture.height * texture.width) * 2) / 1024;

        // An oversized non-lowMem atlas is unloaded with its assets, and its frames get no sprite.
        // It stays in _requestedAtlasses, so it is not requested again.
        if(!def.lowMem && textureSize > AvailableMemory)
        {
            ab.Unload(true);
            Resources.UnloadUnusedAssets();
            GC.Collect();
            yield break;
        }

        _availableMemory -= textureSize;
        // Each sprite is matched to a frame by name, and sprites with no matching frame are
        // ignored.
        var allSprites = ab.LoadAllAssets(typeof(Sprite)).Cast<Sprite>().ToArray();

        foreach(var each in allSprites)
        {
            AssignAnimationFrameSprite(each);
        }

        yield return null;
    }

    /// <summary>
    /// Setting Sprite runs the frame's queued callbacks and fires OnSpriteUpdate.
    /// </summary>
    private void AssignAnimationFrameSprite(Sprite sprite)
    {
        if(_frames.ContainsKey(sprite.name))
            _frames[sprite.name].Sprite = sprite;
    }

    /// <summary>
    /// Used when a set has one animation with one frame. Playback calls do nothing, and Sprite
    /// reads the frame each time, so the sprite appears once its atlas is assigned.
    /// </summary>
    private class AnimationSetSingleFrameInstance : IAnimationSetInstance
    {
        private readonly SetAnimationFrame _singleFrame;
        public AnimationSetSingleFrameInstance(SetAnimationFrame singleFrame) {
            _singleFrame = singleFrame;
        }

        public string ForceAnimation { get { return string.Empty; } set { } }
        public bool AnimationFinished { get { return false; } }
        public bool LoopAnimation { set { } }
        public Sprite Sprite { get { return _singleFrame.Sprite; }}
        public void Advance(float deltaTime) { }
    }

    private class AnimationSetInstance : IAnimationSetInstance
    {
        private readonly AnimationSet _template;
        private SetAnimation _running;
        private float _frameTime;
        private float _delayTimer;
        private int _frame;
        private readonly float _frameLength;
        private string _forceAnimation;

        private static readonly System.Random _random = new System.Random();

        public AnimationSetInstance(AnimationSet template)
        {
            _template = template;
            _frameLength = 1f / template.Fps;
            // Requires an idle animation. First throws otherwise, which GetSetInstance catches
            // before returning null.
            _running = template.Animations.First(each => each.IsIdle);
            _frame = 0;
            _delayTimer = 0;
        }

        /// <summary>
        /// Null means nothing is forced. Setting a name clears AnimationFinished, and the switch
        /// happens at the next frame step.
        /// </summary>
        public string ForceAnimation
        {
            get { return _forceAnimation; }
            set 
            { 
                _forceAnimation = value; 
                AnimationFinished = false;
            }
        }
        
        public bool AnimationFinished { get; private set; }

        public bool LoopAnimation { private get; set; }

        public Sprite Sprite
        {
            get
            {
                // Returns null when the running animation has no frame at _frame, such as an
                // animation with zero frames.
                if(_running.Frames.Count < (_frame + 1)) 
                {
                    Logger.Log("[Animation] Frame not found! - Name:" + _running.Name + " Frame: " + _frame, LogLevel.Warning);
                    return null; 
                }
                
                return _running.Frames[_frame].Sprite;
            }    
        }

        /// <summary>
        /// One call can step several frames and keeps the remainder. Example: at 10 fps, a
        /// deltaTime of 0.25 steps twice and leaves 0.05.
        /// </summary>
        public void Advance(float deltaTime)
        {
            _frameTime += deltaTime;
            _delayTimer += deltaTime;
            
            while(_frameTime > _frameLength)
            {
                _frameTime -= _frameLength;
                AdvanceFrame(); 
            }
        }

        private void AdvanceFrame()
        {
            // Holds frame 0 until _delayTimer reaches the set's Delay. AdvanceAnimation resets
            // that timer, so the delay repeats before every cycle while frame time keeps being
            // consumed.
            if(_frame == 0 && _delayTimer < _template.Delay)
            {
                return;
            }            
            // A forced animation takes over mid-cycle at its frame 0. Once it is running, its end
            // leaves _running unchanged, so it repeats.
            if(ForceAnimation != null && ForceAnimation != _running.Name)
            {
                RefreshForcedAnimation();
                
            }
            else if(_frame >= _running.Frames.Count - 1)
            {
                AdvanceAnimation();
            }
            else
            {
                ++_frame;
            }
        }

        private void RefreshForcedAnimation()
        {
            _frame = 0; 
            _running = _template.Animations.First(t => t.Name == this.ForceAnimation);
        }

        private void AdvanceAnimation()
        {
            _frame = 0; 
            
            if(ForceAnimation == null)
            {                
                // Positive probabilities are summed in order, and the first transition whose
                // running total reaches the random value wins. Example: with 0.3 and 0.5, a roll
                // of 0.6 picks the second, and a roll of 0.9 picks none. A target with frames not
                // yet given a sprite is replaced by the first idle animation.
                var randProb = _random.NextDouble();
                double total = 0;
                var transitioned = false;
                foreach(var each in _running.Transitions.Where(each => each.Probability > 0))
                {
                    total += each.Probability;
                    if(randProb > total) continue;
                    
                    transitioned = true;
                    _running = each.Target.FullyLoaded ? each.Target : _template.Animations.First(eachAnimation => eachAnimation.IsIdle);
                    break;
                }
  
                // Fallback target: the first transition with probability at or below zero,
                // otherwise the first idle animation.
                if(!transitioned)
                    _running = (_running.Transitions.FirstOrDefault(each => each.Probability <= 0) == null ? null : _running.Transitions.FirstOrDefault(each => each.Probability <= 0).Target) ?? _template.Animations.First(eachAnimation => eachAnimation.IsIdle);
            }
            else if(!this.LoopAnimation)
            {
                // _frame was still reset to 0, so the forced animation keeps replaying, and
                // callers react to this flag.
                AnimationFinished = true;
            }

            _delayTimer = 0f;
        }
    }

    /// <summary>
    /// An unknown name has a trailing underscore and digits stripped, so "orc_12" looks up "orc". A
    /// missing set throws inside try, which is logged before null is returned.
    /// </summary>
    public IAnimationSetInstance GetSetInstance(string name)
    {
        var replacementName = name;

        if(!_animationSets.ContainsKey(replacementName))
        {
            replacementName = Regex.Replace(name, @"_\d*$", string.Empty);
        }

        try
        {
            var asset = _animationSets[replacementName];
            // Atlases are requested even when a single-frame instance is returned.
            ConditionallyRequestAtlas(asset);

            var singleFrame = asset.Animations.Count() == 1 && asset.Animations.First().Frames.Count == 1 
                ? asset.Animations.First().Frames.First()
                : null;

            if(singleFrame != null)
                return new AnimationSetSingleFrameInstance(singleFrame);

            return new AnimationSetInstance(asset);
        }
        catch (Exception)
        {
            Logger.Log("animationBundle not found" + name, LogLevel.Error);
        }

        return null;
    }

    public bool HasImage(string spriteName)
    {
        return _frames.ContainsKey(spriteName);
    }

    /// <summary>
    /// Throws when the name is absent, so HasImage is checked first. Requests the frame's atlas as
    /// a side effect.
    /// </summary>
    public SetAnimationFrame GetImage(string spriteName)
    {
        var animationFrame = _frames[spriteName]; 
        ConditionallyRequestAtlas(animationFrame);
        return animationFrame;
    }

    private void ConditionallyRequestAtlas(SetAnimationFrame setAnimationFrame)
    {
        ConditionallyRequestAtlas(setAnimationFrame.AtlasName);
    }
}
