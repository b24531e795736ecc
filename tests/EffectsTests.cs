using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FENRANO.EventsService;
using FENRANO.Math;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Components on the engine stand-in in this process, one frame at a time.
/// </summary>
[Collection("engine")]
public class EffectsTests
{
    /// <summary>
    /// Creates the object, its component and the setup's extra wiring inside one Engine.Load call,
    /// then returns the component that the callback captured.
    /// </summary>
    static T Build<T>(Action<GameObject, T> setup = null) where T : Component
    {
        T component = null;
        Engine.Load(() =>
        {
            GameObject go = new GameObject(typeof(T).Name, typeof(RectTransform));
            component = go.AddComponent<T>();
            setup?.Invoke(go, component);
        });
        return component;
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Engine.Step();
    }

    /// <summary>
    /// Replaces the game data that components read, through reflection on DataCenter's GameData
    /// property. Every call installs a new GameData, so a later call drops the factor an earlier
    /// one set.
    /// </summary>
    static GameData Game(int comboFactor)
    {
        DataCenter.LoadStaticData();
        GameData game = new GameData { comboFactor = comboFactor };
        typeof(DataCenter).GetProperty("GameData").SetValue(null, game);
        return game;
    }

    /// <summary>
    /// Reuses an existing SoundManager so that all tests share one. The first source sits on the
    /// manager's own object, named "SoundManager" by Build, and the second on "Second". Those two
    /// names are what the printed lines show.
    /// </summary>
    static SoundManager Sound()
    {
        return SoundManager.instance ?? Build<SoundManager>((go, s) =>
        {
            s.sfxSource = go.AddComponent<AudioSource>();
            s.sfxSource2 = new GameObject("Second").AddComponent<AudioSource>();
        });
    }

    [Fact]
    public void SoundsAlternateSourcesAndRandomizedOnesUseTheFirstAtAPitchInRange()
    {
        SoundManager sound = Sound();
        // Sounds are checked by the lines they print to the console, so Console.Out is swapped for
        // a buffer and restored in finally, even when an assertion fails.
        TextWriter console = Console.Out;
        StringWriter captured = new StringWriter();
        Console.SetOut(captured);
        try
        {
            sound.RandomizeSFX(new AudioClip { name = "a" }, new AudioClip { name = "b" });
            Assert.InRange(sound.sfxSource.pitch, 0.95f, 1.05f);
            sound.PlaySingle(new AudioClip { name = "first" });
            sound.PlaySingle(new AudioClip { name = "second" });
        }
        finally
        {
            Console.SetOut(console);
        }
        // The randomized clip must come from the first source. The backreference \1 makes the
        // second PlaySingle use the other source than the first one did. Carriage returns are
        // stripped so the pattern also holds with Windows line endings.
        Assert.Matches("^sound: [ab] on SoundManager\nsound: first on (Second|SoundManager)\nsound: second on (?!\\1)(Second|SoundManager)\n$", captured.ToString().Replace("\r", ""));
        // The randomized pitch does not stay: both sources are expected back at 1 after the plain
        // plays.
        Assert.Equal(1f, sound.sfxSource.pitch);
        Assert.Equal(1f, sound.sfxSource2.pitch);
    }

    [Fact]
    public void UndoEffectIsOnOnlyDuringAnUndoAndPlaysTheUndoSound()
    {
        SoundManager sound = Sound();
        ParticlePlexus effect = null;
        ActivateOnUndo activate = Build<ActivateOnUndo>((go, a) =>
        {
            effect = go.AddComponent<ParticlePlexus>();
            effect.enabled = false;
            Scene.Set(a, "component", effect);
            Scene.Set(a, "undoSfx", new AudioClip { name = "Undo" });
        });
        EventDispatcher.Raise(new UndoStartEvent());
        Assert.True(effect.enabled);
        Assert.Contains("Undo", new[] { sound.sfxSource.clip.name, sound.sfxSource2.clip.name });
        EventDispatcher.Raise(new UndoFinishEvent());
        Assert.False(effect.enabled);
        // Once the object is destroyed, its listener must no longer react. Both clips are cleared
        // first, so any new sound would show up as a non-null clip.
        UnityEngine.Object.Destroy(activate.gameObject);
        sound.sfxSource.clip = sound.sfxSource2.clip = null;
        EventDispatcher.Raise(new UndoStartEvent());
        Assert.Null(sound.sfxSource.clip ?? sound.sfxSource2.clip);
    }

    [Fact]
    public void DestroyedGameControllerNoLongerAnswersRestart()
    {
        ClassicOnlineGameController controller = Build<ClassicOnlineGameController>((go, c) =>
            Scene.Set(c, "loc", new TextAsset(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "loc.tsv")))));
        UnityEngine.Object.Destroy(controller.gameObject);
        Application.targetFrameRate = -1;
        // The test passes if raising restart on a destroyed controller does not throw.
        EventDispatcher.Raise(new PressRestartButtonEvent());
    }

    [Fact]
    public void ExplosionsTakeTheTileColourGrowThePoolAndComeBackAfterTheirTime()
    {
        GameObject prefab = Engine.Prefab(new GameObject("Explosion"));
        prefab.AddComponent<ParticleSystem>();
        // The pool size is 1 but two effects are shown, so the pool has to grow to two instances.
        VFXPool pool = Build<VFXPool>((go, p) => { Scene.Set(p, "prefab", prefab); Scene.Set(p, "poolSize", 1); Scene.Set(p, "aliveTime", 0.5f); });
        pool.ShowVFX(new Vector3(2, 3, 0), Quaternion.identity, new Color(1, 0, 0));
        pool.ShowVFX(new Vector3(4, 5, 0), Quaternion.identity, new Color(0, 1, 0));
        Transform root = pool.transform.GetChild(0);
        Assert.Equal(2, root.childCount);
        GameObject second = root.GetChild(1).gameObject;
        Assert.True(second.activeSelf);
        Assert.Equal(4, second.transform.position.x);
        Assert.Equal(1, second.GetComponent<ParticleSystem>().main.startColor.color.g);
        // At about 1/60 s a step, 31 steps are just over the 0.5 s alive time, so both instances
        // must be inactive again.
        Frames(31);
        Assert.False(root.GetChild(0).gameObject.activeSelf || second.activeSelf);
    }

    [Fact]
    public void ComboPlexusLinesFollowTheFactorUpToEleven()
    {
        ComboVFX combo = Build<ComboVFX>((go, c) =>
        {
            c.slowParticles = go.AddComponent<ParticlePlexus>();
            c.fastParticles = new GameObject("Fast").AddComponent<ParticlePlexus>();
        });
        Game(3);
        EventDispatcher.Raise(new ComboFactorUpdateEvent());
        // A factor of 3 expects 6 and 8 lines. The factor of 20 below expects 30 and 40, the
        // ceiling. A GameDataLoadedEvent must also apply the factor.
        Assert.Equal((6, 8), (combo.slowParticles.maxLineRenderers, combo.fastParticles.maxLineRenderers));
        Game(20);
        EventDispatcher.Raise(new GameDataLoadedEvent());
        Assert.Equal((30, 40), (combo.slowParticles.maxLineRenderers, combo.fastParticles.maxLineRenderers));
    }

    [Fact]
    public void ScorePanelPreviewsTilesTimesFactorAndShowsTheFactor()
    {
        ScorePanel panel = Build<ScorePanel>((go, p) =>
        {
            p.scoreText = new GameObject("Score").AddComponent<Text>();
            p.comboText = new GameObject("Combo").AddComponent<Text>();
            p.scoreAccumulatorText = new GameObject("Accumulator").AddComponent<Text>();
        });
        Game(3);
        EventDispatcher.Raise(new ScoreAccumulateEvent(4));
        // The preview is tiles times factor: 4 × 3 = 12.
        Assert.Equal("12", panel.scoreAccumulatorText.text);
        Assert.True(panel.scoreAccumulatorText.gameObject.activeSelf);
        EventDispatcher.Raise(new ComboFactorUpdateEvent());
        Assert.Equal("3x", panel.comboText.text);
    }

    [Fact]
    public void AttractorDrawsOneParticleFromEachSourceToTheTargetUntilTheyDie()
    {
        ParticleAttractor attractor = Build<ParticleAttractor>((go, a) =>
        {
            ParticleSystem.MainModule main = go.AddComponent<ParticleSystem>().main;
            main.startLifetime = 0.5f;
            Scene.Set(a, "attractorSpeed", 5f);
        });
        ParticleSystem system = attractor.GetComponent<ParticleSystem>();
        // Two sources, at x 0 and x 10, are drawn toward (0, 10), one particle each.
        attractor.StartCoroutine(ParticleAttractor.RechargeUndo(new List<Vector3> { new Vector3(0, 0, 0), new Vector3(10, 0, 0) }, new Vector3(0, 10, 0)));
        Assert.Equal(2, system.particleCount);
        Frames(5);
        ParticleSystem.Particle[] particles = new ParticleSystem.Particle[2];
        system.GetParticles(particles);
        // After 5 steps the second particle has left its source at (10, 0) but not yet reached the
        // target.
        Assert.InRange(particles[1].position.y, 1f, 9f);
        Assert.True(particles[1].position.x < 10);
        // 35 steps in all pass the 0.5 s particle lifetime, so the system must be dead and
        // stopped.
        Frames(30);
        Assert.False(system.IsAlive());
        Assert.False(system.isPlaying);
    }

    [Fact]
    public void FadeEasesTheMaskAlphaAlongItsCurve()
    {
        ScreenFade fade = Build<ScreenFade>((go, f) =>
        {
            f.maskFadeOut = go.AddComponent<Image>();
            go.AddComponent<CanvasGroup>();
            f.easingCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        });
        fade.StartCoroutine(fade.Fade(1f, 1, 0));
        CanvasGroup group = fade.GetComponent<CanvasGroup>();
        // With a linear curve and a 1 s fade from 1 to 0, 30 steps give about 0.5 and 61 steps
        // reach exactly 0.
        Frames(30);
        Assert.InRange(group.alpha, 0.45f, 0.55f);
        Frames(31);
        Assert.Equal(0f, group.alpha);
    }

    [Fact]
    public void RestartIconSweepsFromGameOverAndParksOffTheMaskOnAFailedLevel()
    {
        RectTransform image = (RectTransform)new GameObject("Image", typeof(RectTransform)).transform;
        image.sizeDelta = new Vector2(40, 40);
        IconFlash flash = null;
        Build<RestartButton>((go, button) =>
        {
            ((RectTransform)go.transform).sizeDelta = new Vector2(200, 200);
            flash = go.AddComponent<IconFlash>();
            Scene.Set(flash, "flashImage", image);
            Scene.Set(flash, "loop", true);
            Scene.Set(button, "iconFlash", flash);
        });
        EventDispatcher.Raise(new GameOverEvent());
        Assert.Equal(100, image.anchoredPosition.x);
        Frames(3);
        Assert.Equal(40, image.anchoredPosition.x);
        Frames(100);
        // With looping on, the sweep keeps going, so after 100 steps the image is not parked at
        // 120. A LevelFailedEvent then parks it there within 5 steps.
        Assert.True(image.anchoredPosition.x < 120);
        EventDispatcher.Raise(new LevelFailedEvent());
        Frames(5);
        Assert.Equal(120, image.anchoredPosition.x);
        Scene.Set(flash, "loop", false);
        EventDispatcher.Raise(new GameOverEvent());
        Frames(100);
        // Without looping, a game over sweep ends at -120, past the opposite edge.
        Assert.Equal(-120, image.anchoredPosition.x);
    }

    [Fact]
    public void TabsShowTheTabWhoseToggleIsOnAndTheFirstWhenNoneIs()
    {
        RectTransform[] tabs = null;
        Toggle[] toggles = null;
        ScrollRect scroll = null;
        TabSelectionToggler toggler = Build<TabSelectionToggler>((go, t) =>
        {
            scroll = go.AddComponent<ScrollRect>();
            tabs = new[] { "First", "Second" }.Select(n => (RectTransform)new GameObject(n, typeof(RectTransform)).transform).ToArray();
            toggles = tabs.Select(tab => new GameObject("Toggle").AddComponent<Toggle>()).ToArray();
            // The toggles are children of the toggler's object.
            foreach (Toggle toggle in toggles) toggle.transform.SetParent(go.transform, false);
            Scene.Set(t, "scrollRect", scroll);
            Scene.Set(t, "tabs", tabs);
        });
        Assert.True(toggles[0].isOn);
        Assert.Same(tabs[0], scroll.content);
        Assert.False(tabs[1].gameObject.activeSelf);
        // The first toggle is turned off before the second is turned on, so for a moment no toggle
        // is on.
        toggles[0].isOn = false;
        toggles[1].isOn = true;
        Assert.Same(tabs[1], scroll.content);
        Assert.False(tabs[0].gameObject.activeSelf);
        Assert.True(tabs[1].gameObject.activeSelf);
    }

    [Fact]
    public void DictionaryGoesIntoItsListsToSerializeAndComesBackFromThem()
    {
        SerializableDictionary dictionary = Build<SerializableDictionary>();
        dictionary.dictionary["music"] = "on";
        dictionary.dictionary["name"] = "Anonymous";
        string json = JsonUtility.ToJson(dictionary);
        // Keys and values serialize as two parallel lists in insertion order, and reading them
        // back must rebuild an equal dictionary.
        Assert.Equal("{\"keys\":[\"music\",\"name\"],\"values\":[\"on\",\"Anonymous\"]}", json);
        Assert.Equal(dictionary.dictionary, JsonUtility.FromJson<SerializableDictionary>(json).dictionary);
    }

    [Fact]
    public void MinMaxValuesStayInTheirRangeWithTheIntMaxIncluded()
    {
        MinMaxFloat floats = new MinMaxFloat { min = 0.5f, max = 1f };
        MinMaxInt ints = new MinMaxInt { min = 1, max = 3 };
        List<int> drawn = Enumerable.Range(0, 200).Select(_ => (int)ints).ToList();
        Assert.All(drawn, v => Assert.InRange(v, 1, 3));
        // The int maximum must be reachable: in 200 draws from 1 to 3, a 3 is expected to appear.
        Assert.Contains(3, drawn);
        Assert.All(Enumerable.Range(0, 200), _ => Assert.InRange((float)floats, 0.5f, 1f));
    }
}
