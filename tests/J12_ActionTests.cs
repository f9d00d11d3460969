/*
 * Tests many actions by clicking nodes built with ClickNode. Act adds an action to a new click
 * node, Ev makes a UnityEventAction node that counts into hits, and Tw makes a
 * PlayDoTweenAnimationAction node named after its play type, with a Con child. Level starts the
 * world and scene, resets hits to four counters and keeps the built level in lv. Play clicks a
 * node under lv, or under a given parent, and runs four frames. Acting tells whether a node's
 * controller is still running.
 */
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameHost;
using static Xunit.Assert;
using Tt = PlayDoTweenAnimationAction.Type;

public class J12_ActionTests
{
    /// <summary>
    /// Both fields are static and are reset by Level at the start of each test.
    /// </summary>
    static int[] hits;
    static Transform lv;

    static T Act<T>(GameObject p, string node) where T : Component => ClickNode(p, node).AddComponent<T>();

    static NodeController Ev(GameObject p, string node, int i)
    {
        var a = Act<UnityEventAction>(p, node);
        (a.events = new UnityEngine.Events.UnityEvent()).AddListener(() => hits[i]++);
        return a.GetComponent<NodeController>();
    }

    static DOTweenAnimation Tw(GameObject p, Tt type)
    {
        var a = Act<PlayDoTweenAnimationAction>(p, type.ToString());
        a.Go = a.gameObject;
        a.PlayType = type;
        a.MoveCon = Child(a.gameObject, "Con");
        return a.gameObject.AddComponent<DOTweenAnimation>();
    }

    static void Level(System.Action<GameObject> build)
    {
        World.Start();
        World.GameScene();
        hits = new int[4];
        lv = World.Level(build).transform;
    }

    static Transform Play(string node, Transform parent = null)
    {
        var t = (parent ?? lv).Find(node);
        World.Click(t.gameObject);
        World.Frames(4);
        return t;
    }

    static bool Acting(Transform node) => node.GetComponent<NodeController>().IsActing;

    /// <summary>
    /// The talk panel's next button is looked up again each time it is read.
    /// </summary>
    static Button Next => World.Find<TalkManager>().transform.Find("TalkPanel/Next").GetComponent<Button>();

    [Fact]
    public void J12_PresentationAndFlowActions()
    {
        Level(l =>
        {
            // The feature prefab holds a Close node. Show puts a copy under FeatureRoot, and
            // clicking Close on that copy removes it.
            var feature = EngineLoop.MakePrefab(new GameObject("Feature"));
            Act<CloseFeatureAction>(feature, "Close");
            Act<ShowFeatureAction>(l, "Show").feature = feature;
            var reset = Tw(l, Tt.Reset);
            // Reset's object carries two tweens, both ending at Vector3.one.
            reset.endValueV3 = reset.gameObject.AddComponent<DOTweenAnimation>().endValueV3 = Vector3.one;
            Ev(l, "Next", 0).ExecuteType = CommandHandler.ExecuteType.AddToQueue;
            var fx = Ev(l, "Fx", 1).gameObject;
            fx.AddComponent<Animation>().clip = new AnimationClip { name = "A", length = 1f };
            fx.AddComponent<DOTweenAnimation>().endValueV3 = Vector3.one;
            var play = fx.AddComponent<PlayAnimationAction>();
            play.PlayReward = true;
            play.goAnim = fx.AddComponent<PauseDotweenAnimationAction>().Go = fx;
            Act<PlayAnimationAction>(l, "Forward").goAnim = fx;
            fx.AddComponent<StopAnimationAction>().anim = fx.AddComponent<Animator>();
            fx.AddComponent<PlaySoundAction>().audioClip = AudioClip.Create("Bell", 44100, 1, 44100, false);
            var clear = fx.AddComponent<ClearTextAction>();
            clear.text = new List<Text> { fx.AddComponent<Text>() };
            clear.tmpText = new List<TMP_Text> { fx.AddComponent<TMP_Text>() };
            fx.GetComponent<Text>().text = fx.GetComponent<TMP_Text>().text = "x";
            // Black runs Fx inside the black screen, so one click fires every action on Fx.
            Act<BlackScreenAction>(l, "Black").ActionInBlackScreen = fx.GetComponent<NodeController>();
            var talk = Act<ShowTalkAction>(l, "Talk");
            talk.talk = Asset<TalkInfoBase>("t", t => t.Talks = new List<string> { "hi" });
            talk.Callback = Ev(l, "Cb", 2);
            Act<LoadSceneAction>(l, "Load").nSceneIndex = 0;
        });
        var root = GameObject.Find("FeatureRoot").transform;
        Play("Show");
        Equal(1, root.childCount);
        Play("Close", root.GetChild(0));
        Equal(0, root.childCount);
        // A Reset tween node rewinds every tween on its object and finishes, so the node queued
        // behind it runs.
        World.Click(lv.Find("Reset").gameObject);
        Play("Next");
        Equal(1, hits[0]);
        // The rewound tweens leave Reset at x 0.
        Equal(0f, lv.Find("Reset").localPosition.x);

        var fx = lv.Find("Fx");
        // Black has finished after four frames, and the scene's Image no longer blocks raycasts.
        False(Acting(Play("Black")));
        False(GameSceneManager.Instance.GetComponent<Image>().raycastTarget);
        Equal(1, hits[1]);
        var state = fx.GetComponent<Animation>()["A"];
        // PlayReward plays clip A in reverse: speed -1, with time still above 0.5 of its
        // one-second length.
        True(state.enabled && state.speed == -1 && state.time > 0.5f);
        False(fx.GetComponent<Animator>().enabled);
        Equal("", fx.GetComponent<Text>().text + fx.GetComponent<TMP_Text>().text);
        Contains(SoundManager.Instance.GetComponents<AudioSource>(), a => a.clip.name == "Bell" && a.isPlaying);
        // The paused tween keeps the position unchanged across five frames.
        var x = fx.localPosition.x;
        World.Frames(5);
        Equal(x, fx.localPosition.x);
        // Once the reverse play ends, a forward play of the same clip runs forwards.
        World.Frames(60);
        Play("Forward");
        True(state.enabled && state.time > 0);

        // The talk's callback node runs after its last line, then the talk node finishes.
        var talk = Play("Talk");
        // The panel shows the one line, hi, and the callback has not run yet.
        Equal("hi", Next.transform.parent.GetComponentInChildren<Text>().text);
        Equal(0, hits[2]);
        Next.onClick.Invoke();
        World.Frames(4);
        Equal(1, hits[2]);
        False(Next.gameObject.activeInHierarchy || Acting(talk));
        Play("Load");
        // Loading scene index 0 brings up a scene with a HomePage object.
        True(RunUntil(() => GameObject.Find("HomePage")));
    }

    [Fact]
    public void PlayActionsTakeTheirBranches()
    {
        Level(l =>
        {
            foreach (var d in new[] { Tw(l, Tt.Forward), Tw(l, Tt.Kill) })
            {
                // Both tweens have a delay and a duration of 0.05 and don't play on their own.
                d.delay = d.duration = 0.05f;
                d.autoPlay = false;
                d.endValueV3 = Vector3.one;
            }
            l.transform.Find("Kill").gameObject.AddComponent<DOTweenAnimation>().endValueV3 = Vector3.one;
        });
        // Kill stops every tween on its object and finishes.
        var kill = Play("Kill");
        False(Acting(kill));
        var x = kill.localPosition.x;
        World.Frames(5);
        Equal(x, kill.localPosition.x);
        // Forward hides MoveCon while it waits (real time) for delay + duration.
        var fwd = Play("Forward");
        False(fwd.Find("Con").gameObject.activeSelf);
        True(Acting(fwd));
        // Sleeping 5 ms per poll lets the 0.05 plus 0.05 wait pass; afterwards Con is shown again
        // and the tween has reached Vector3.one.
        True(RunUntil(() => { System.Threading.Thread.Sleep(5); return !Acting(fwd); }));
        True(fwd.Find("Con").gameObject.activeSelf);
        Equal(Vector3.one, fwd.localPosition);
    }

    [Fact]
    public void SetupsFollowSignalsAndReplacements()
    {
        Level(l =>
        {
            var id = Asset<NCIdHolder>("a", h => h.ID = "a");
            Ev(l, "A", 0).ID = id;
            var b = Ev(l, "B", 1);
            // B runs on queue 1 and follows A's ID: A's Complete signal starts B, so one click on
            // A counts both.
            b.ExecuteQueueIndex = 1;
            var set = b.gameObject.AddComponent<NodeControllerIDSetup>();
            set.NodeId = id;
            set.OnComplete = true;
            set.FiredType = new List<NodeController.NodeSignal.Type> { NodeController.NodeSignal.Type.Complete };
            Ev(l, "T", 2).ID = Asset<NCIdHolder>("b", h => h.ID = "b");
            // R stands in for commands with ID b, which is T's ID.
            Ev(l, "R", 3).gameObject.AddComponent<NodeControllerIDReplaceSetup>().ID = "b";
        });
        Play("A");
        Equal(new[] { 1, 1, 0, 0 }, hits);
        // R stands in for T's command while R lives; T's signal is not A's.
        Play("T");
        Equal(new[] { 1, 1, 0, 1 }, hits);
        Object.Destroy(lv.Find("R").gameObject);
        // One frame after R is destroyed, T runs its own event again.
        World.Frames(1);
        Play("T");
        Equal(new[] { 1, 1, 1, 1 }, hits);
    }
}
