/*
 * Drives two scenes through the shared Enter helper and the command runner, then checks saved
 * prefs and scene objects. The tutorial test leaves only scene 2 marked done, enters scene 3, and
 * taps through its steps to an item grant and a saved completion. The label test checks how four
 * labels show and hide, and runs the cover in and out frame by frame.
 */
using System.Linq;
using AppSettings;
using InventorySystem;
using TimelapseSystem.Bahaviors;
using TutorialSystem;
using UnityEngine;
using Xunit;
using static Game.Tests.WalkFightTests;

namespace Game.Tests
{
    /// <summary>The stage around the fights: the tutorial, the labels and the cover.</summary>
    public class StageTests
    {
        [Fact]
        public void TutorialStepsGiveTheirItemThenTheSceneIsSavedAsDone()
        {
            // The before callback runs after Enter's own tutorial record is saved, so this
            // replaces it and leaves scene 3 unfinished.
            Enter(3, 100, () => PlayerPrefs.SetString("TutorialInfo", "{\"EndTutorialScenesIndex\":[2]}"));
            var tutorial = TutorialSystemUpdater.Instance;
            // The added step reuses the first step's object and grants three of item 2, so the
            // first tap has something to give.
            tutorial.Steps.Add(new TutorialSystemUpdater.StepsClass { StepGO = tutorial.Steps[0].StepGO, AddItem = { ID = 2, Count = 3 } });
            EventBehaviorMain.EventOccured();
            // While the tutorial is running, an event leaves the distance at 100.
            Assert.Equal(100, P.DistanceFromStart);

            Example.Commands.Run("tap TutorialNext");
            Engine.Frame();
            Assert.Equal(3, P.InventroryItems[2].ItemCount);
            // The dictionary entry and the list's only entry are one object, so adding one more
            // stacks the count to 4 instead of adding a second row.
            Assert.Same(P.InventroryItems[2], P.InvItemsList.Single());
            InventoryMain.AddItem(2, 1);
            Assert.Equal(4, P.InvItemsList.Single().ItemCount);

            Example.Commands.Run("tap TutorialNext");
            Assert.True(tutorial.TutorialEnd);
            // The second tap ends the tutorial, and the saved record now names scene 3 as well.
            Assert.Contains("3", PlayerPrefsLoader.GetString("TutorialInfo"));
        }

        [Fact]
        public void LabelsShowAndHideAndTheCoverSlidesInAndOut()
        {
            Enter(3);
            // Lose and Winner are checked by their active state, while Rare and Unique are checked
            // by their animator's Show flag.
            Assert.False(LoseLabel.Instance.gameObject.activeSelf);
            Assert.False(WinnerLabel.Instance.gameObject.activeSelf);
            LoseLabel.Instance.Show();
            WinnerLabel.Instance.Show();
            Assert.True(LoseLabel.Instance.gameObject.activeSelf && WinnerLabel.Instance.gameObject.activeSelf);
            RareLabel.Instance.Show();
            UniqueLabel.Instance.Show();
            Assert.True(RareLabel.Instance.Anim.GetBool("Show") && UniqueLabel.Instance.Anim.GetBool("Show"));
            RareLabel.Instance.Hide();
            Assert.False(RareLabel.Instance.Anim.GetBool("Show"));

            Transform cover = Object.FindObjectOfType<SceneOverlaper>().transform;
            SceneOverlaper.Overlap();
            // RunUntil steps frames until the cover reports full overlap at x 0. Reversing it runs
            // until the Stop state, with the cover moved off to one side.
            Assert.True(Engine.RunUntil(() => SceneOverlaper.FullOverlap));
            Assert.Equal(0f, cover.localPosition.x);
            SceneOverlaper.Overlap(false);
            Assert.True(Engine.RunUntil(() => SceneOverlaper.State == SceneOverlaper.OverlapState.Stop));
            Assert.Equal(1625f, Mathf.Abs(cover.localPosition.x));
            Assert.False(SceneOverlaper.FullOverlap);
        }
    }
}
