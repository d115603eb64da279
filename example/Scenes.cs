/*
 * Builds every scene of the build in code and registers each builder with Engine under its index
 * and name. Build lays the parts all scenes share, runs the scene's own content, then adds the
 * language dialog, the message box and the fader, and only then activates the roots. The builder
 * helpers make named objects with RectTransforms: Go collects parentless ones in Roots, Group sets
 * a CanvasGroup's visibility and input, and Template hides row templates. The static fields Roots
 * and C are shared by all helpers and hold only the scene currently being built.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using AchievementsSystem.UI;
using ADS.UI;
using Characters;
using Characters.Generator;
using ClickerSystem;
using ClickerSystem.UI;
using SystemMessage;
using TimelapseSystem;
using TowerSystem.UI;
using TutorialSystem;
using UI;
using UI.EnemyInfo;
using UI.Options;
using UI.TopInfo;

namespace Example
{
    /// <summary>
    /// Unity's part: what each scene of the build holds, made in code. Every root is made inactive
    /// and switched on once the scene is wired, so Awake sees its fields set, as in a loaded scene.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Parentless objects of the scene being built, held inactive until the last step of Build;
        /// the list is cleared at the start of each Build.
        /// </summary>
        static readonly List<GameObject> Roots = new List<GameObject>();
        /// <summary>
        /// The current scene's canvas; every UI part goes under it, so it is set before content
        /// runs.
        /// </summary>
        static Transform C;

        public static void Register()
        {
            Engine.RegisterScene(0, "Start", () => Build(0, Start));
            Engine.RegisterScene(2, "City", () => Build(2, () => World(true)));
            Engine.RegisterScene(3, "Road", () => Build(3, () => World(false)));
            Engine.RegisterScene(4, "Tower", () => Build(4, Tower));
            Engine.RegisterScene(5, "Arena", () => Build(5, Arena));
        }

        static void Build(int index, Action content)
        {
            Roots.Clear();
            Add<Server.Request>("Server");
            Add<GlobalObjects.GlobalObjectsMain>("GlobalObjects");
            // The start scene (0) is the only one built without a CharactersStorage.
            if (index > 0)
                Add<CharactersStorage>("CharactersStorage");
            Add<TimelapseFocusApp>("FocusApp");
            var te = Add<TranslationEngine>("TranslationEngine");
            // Go already gives the object a RectTransform, so Add returns that one and the cast
            // holds.
            C = Add<RectTransform>("Canvas");
            ((RectTransform)C).sizeDelta = new Vector2(1080, 1920);
            // Content runs after the canvas exists and before the shared dialogs, so the fader,
            // added last, ends up as the canvas's last child and is drawn over the rest.
            content();
            // Every scene's options open the language dialog (OptionsUI.OpenLangDialog).
            var lg = Group("LangDialog", C, 0f);
            var ls = lg.gameObject.AddComponent<LangSelector>();
            ls.Canvas = lg;
            ls.TEngine = te;
            // One language button for each JSON file in the resources' Lang folder, named after
            // the file without its extension; the foreach variable is fresh on each pass, so each
            // button selects its own code.
            foreach (string file in Directory.GetFiles(Path.Combine(Engine.ResourcesPath, "Lang"), "*.json"))
            {
                string code = Path.GetFileNameWithoutExtension(file);
                Btn(code, lg.transform, () => ls.SelectLang(code));
            }
            Message();
            // The fader starts at alpha 1, so it blocks raycasts and Commands.Visible counts its
            // children as visible.
            var fg = Group("Fader", C, 1f);
            var f = fg.gameObject.AddComponent<FaderMain>();
            f.canvasGroup = fg;
            f.progressPercent = Txt("Percent", fg.transform);
            f.faderImage = Add<Image>("FaderImage", fg.transform);
            // Roots are switched on in the order they were made, starting with Server and
            // GlobalObjects, so their components wake before those of later roots.
            foreach (GameObject r in Roots)
                r.SetActive(true);
        }

        #region Scenes

        static void Start()
        {
            // Each gender gets the names "1" to "3" for skins, hairs and armour, and "1" to "5"
            // for weapons.
            var gs = Add<GeneratorSettings>("GeneratorSettings");
            foreach (string g in new[] { "Male", "Female" })
                gs.Settings.Add(new GeneratorSettings.SettingsClass { Name = g, Skins = Names(3), Hairs = Names(3), Armour = Names(3), Weapon = Names(5) });

            var cc = Add<CreateCharacterScript>("CreateCharacter", C);
            cc.CharacterName = Add<InputField>("Name", cc.transform);
            var ss = Add<StartSceneMain>("StartScene", C);
            ss.VersionText = Txt("Version", C);
            ss.CCS = cc;
            // Each gender button sets the creator's choice, passing 0 for Male and 1 for Female,
            // and tells the start scene which character to show.
            Btn("Male", cc.transform, () => { cc.MaleFemaleSelect(0); ss.SetCharacter("Male"); });
            Btn("Female", cc.transform, () => { cc.MaleFemaleSelect(1); ss.SetCharacter("Female"); });
            // Next passes 1 and Back passes 0 to CharacterSpriteSelect.
            Btn("Next", cc.transform, () => cc.CharacterSpriteSelect(1));
            Btn("Back", cc.transform, () => cc.CharacterSpriteSelect(0));
            Btn("Create", cc.transform, () => { cc.UIAudio("Click"); cc.CreateCharacter(); });
            // The start scene's options get no shop button.
            Options(false);
        }

        /// <summary>City (2) and road (3): the hero walks and fights on his own; the city adds its shop and ways out.</summary>
        static void World(bool city)
        {
            Hero();
            Add<TimelapseUpdater>("Timelapse");
            Top();
            Options(city);
            Ads(ADSUIButton.AdsType.BonusAds);
            Stage();

            var ab = Add<ADSUIBonuses>("Bonuses", C);
            ab.CoinsObject = Go("CoinsBonus", ab.transform);
            ab.CoinsText = Txt("CoinsBonusText", ab.CoinsObject.transform);
            ab.SpeedObject = Go("SpeedBonus", ab.transform);
            ab.SpeedText = Txt("SpeedBonusText", ab.SpeedObject.transform);
            ab.AchivObject = Go("AchievementsBonus", ab.transform);
            ab.AchiveText = Txt("AchievementsBonusText", ab.AchivObject.transform);
            ab.RedEmeraldsText = Txt("RedEmeralds", ab.transform);

            var rs = Add<RightSideIcons>("RightSide", C);
            rs.ChatMessages = Go("Chat", rs.transform);
            rs.ChatMessagesText = Txt("ChatCount", rs.ChatMessages.transform);

            var bg = Group("BackgroundReward", C, 0f);
            var br = bg.gameObject.AddComponent<UI.BackgroundReward.BackgroundRewardUpdater>();
            br.Canvas = bg;
            br.Trans = Small(bg.transform);
            br.CoinsText = Txt("RewardCoins", bg.transform);
            br.Content = Go("RewardList", bg.transform).transform;
            // The row lives under an inactive holder, so Commands.Visible rejects it and it is
            // neither listed nor tappable.
            br.ElementPrefab = Txt("RewardLine", Template(bg.transform));
            Btn("RewardClose", bg.transform, br.Close);

            var ag = Group("Achievements", C, 1f);
            var au = ag.gameObject.AddComponent<AchievementsUpdater>();
            au.ThisCanvas = ag;
            // The list starts at alpha 0 inside an opaque panel and serves both as the scroll
            // view's group and as the parent of the goal rows.
            au.ScrollViewCanvas = Group("AchievementsList", ag.transform, 0f);
            au.ContentObject = au.ScrollViewCanvas.transform;
            au.LoadingObject = Go("AchievementsLoading", ag.transform);
            au.NewGoalsTimer = Txt("NewGoalsTimer", ag.transform);
            var ai = Add<AchievementsItem>("Goal", Template(ag.transform));
            ai.Label = Txt("GoalLabel", ai.transform);
            ai.FillBar = Add<Image>("GoalBar", ai.transform);
            ai.FillBarText = Txt("GoalProgress", ai.transform);
            ai.TimerBlock = Go("GoalTimer", ai.transform);
            ai.TimerText = Txt("GoalTimerText", ai.TimerBlock.transform);
            ai.RewardImage = Add<Image>("GoalReward", ai.transform);
            // A persistent call rather than a listener, so a claim on a cloned row reaches that
            // row's own AchievementsItem and not the template.
            Persist(Add<Button>("Claim", ai.transform), ai, "ReceiveReward");
            au.ItemPrefab = ai;
            Btn("OpenAchievements", C, () => au.OpenAchievements(!city)); // the road (3) opens it only when forced

            var gt = Group("GoalsTimers", C, 0f);
            var gu = gt.gameObject.AddComponent<AchievementsGoalsTimers>();
            gu.CG = gt;
            gu.Content = gt.transform;
            var gi = Add<AchievementsSystem.UI.GoalsTimersItem>("TimedGoal", Template(gt.transform));
            gi.Label = Txt("TimedGoalLabel", gi.transform);
            gi.Progress = Txt("TimedGoalProgress", gi.transform);
            gi.TimerText = Txt("TimedGoalTimer", gi.transform);
            gu.Prefab = gi;

            var tu = Add<TutorialSystemUpdater>("Tutorial", C);
            var step = Go("TutorialStep", Template(C));
            // The step text differs by scene, while the object names TutorialStep, TutorialText
            // and TutorialNext stay the same in both.
            Txt("TutorialText", step.transform, city ? "Your hero rests in the city, then walks on by himself." : "Your hero walks and fights by himself; tap the enemies to cast spells.");
            Persist(Add<Button>("TutorialNext", step.transform), step.AddComponent<TutorialSystemElement>(), "NexStep");
            // Each world scene registers exactly one tutorial step.
            tu.Steps.Add(new TutorialSystemUpdater.StepsClass { StepGO = step });

            // The road scene ends here; only the city gets the shop, the review, the bonus tip and
            // the exits.
            if (!city)
                return;
            var shop = Add<CityShop.UI.CityShopUIUpdater>("CityShop", C);
            shop.ContentObject = shop.transform;
            shop.ItemPrefab = Add<InventorySystem.UI.UIItemElement>("ShopItem", Template(C));
            shop.ItemPrefab.IconImage = Add<Image>("ItemIcon", shop.ItemPrefab.transform);
            shop.ItemPrefab.ItemName = Txt("ItemName", shop.ItemPrefab.transform);
            shop.ItemPrefab.Counter = Txt("ItemPrice", shop.ItemPrefab.transform);
            Btn("OpenShop", C, shop.OpenShop);

            var rg = Group("Review", C, 0f);
            var rv = rg.gameObject.AddComponent<UI.Review.ReviewUI>();
            rv.Canvas = rg;
            rv.Trans = Small(rg.transform);
            Btn("ReviewYes", rg.transform, rv.ShowReview);
            Btn("ReviewClose", rg.transform, rv.CloseReview);

            var tg = Group("BonusesTip", C, 0f);
            var tip = tg.gameObject.AddComponent<BonusesTipUpdater>();
            tip.Canvas = tg;
            tip.Trans = Small(tg.transform);
            Btn("TipClose", tg.transform, tip.Close);

            foreach (string way in new[] { "Road", "Tower", "Arena" })
                Btn("To" + way, C, () => FaderMain.Instance.StartFaderIn(way));
        }

        static void Tower()
        {
            Top();
            Options(true);
            Add<TowerSceneScript>("TowerScene");
            var tm = Add<TowerUIMain>("Tower", C);
            tm.TowerFloorsContent = Go("Floors", tm.transform).transform;
            // Roof and Ground are both children of Floors, Roof first.
            tm.LastFloor = Go("Roof", tm.TowerFloorsContent).transform;
            tm.FirstFloor = Go("Ground", tm.TowerFloorsContent).transform;
            tm.HeightText = Txt("Height", tm.transform);
            tm.ThunderCounter = Txt("Thunder", tm.transform);
            tm.FireCounter = Txt("Fire", tm.transform);
            tm.BlizzardCounter = Txt("Blizzard", tm.transform);
            Btn("ToCity", C, tm.ToCityScene);

            var fs = Add<TowerFloorsShopUI>("FloorsShop", C);
            fs.ContentObject = fs.transform;
            var fe = Add<TowerFloorsShopUIElement>("Floor", fs.transform);
            // The floor element is switched off and kept as the shop's prefab, so it never shows
            // as a row itself.
            fe.gameObject.SetActive(false);
            fe.IconImage = Add<Image>("FloorIcon", fe.transform);
            fe.CostText = Txt("FloorCost", fe.transform);
            // The Button sits on the element itself with a persistent call, so each copy's click
            // runs ClickElement on that copy.
            Persist(fe.gameObject.AddComponent<Button>(), fe, "ClickElement");
            fs.PrefabElement = fe.gameObject;
            fs.gameObject.SetActive(false); // opened once the tower is up, so its prices have the element totals
            Btn("OpenFloorsShop", C, () => fs.gameObject.SetActive(true));

            var dg = Group("FloorInfo", C, 0f);
            var d = dg.gameObject.AddComponent<TowerDescriptionUI>();
            d.Canvas = dg;
            d.Trans = Small(dg.transform);
            d.IconImage = Add<Image>("InfoIcon", dg.transform);
            d.CostValue = Txt("InfoCost", dg.transform);
            d.NameValue = Txt("InfoName", dg.transform);
            d.ThunderEffect = Go("ThunderEffect", dg.transform);
            d.ThunderEffectValue = Txt("ThunderValue", d.ThunderEffect.transform);
            d.FireEffect = Go("FireEffect", dg.transform);
            d.FireEffectValue = Txt("FireValue", d.FireEffect.transform);
            d.BlizzardEffect = Go("BlizzardEffect", dg.transform);
            d.BlizzardEffectValue = Txt("BlizzardValue", d.BlizzardEffect.transform);
            d.BuyButton = Btn("Build", dg.transform, d.BuildFloor);
            Btn("InfoClose", dg.transform, d.CloseDescription);
            tm.DescriptionElement = d;
        }

        static void Arena()
        {
            Hero();
            // The arena flags its timelapse updater; otherwise it repeats the world scene's hero,
            // top bar, options with shop, ads and stage.
            Add<TimelapseUpdater>("Timelapse").IsArena = true;
            Top();
            Options(true);
            Ads(ADSUIButton.AdsType.ArenaAds);
            Stage();
            Btn("ToCity", C, () => FaderMain.Instance.StartFaderIn("City"));
        }

        #endregion

        #region Parts

        static void Hero()
        {
            // The hero comes from a prefab through Instantiate, not Go, so it is not in Roots and
            // is not held inactive by Build.
            var hero = UnityEngine.Object.Instantiate(Resources.Load("Player/MalePlayer", typeof(GameObject)) as GameObject);
            hero.transform.position = new Vector3(-2f, 0.8f, 0f);
        }

        /// <summary>The fight's stage: labels, the enemy's info, the cover, the spells and the clicker's plane.</summary>
        static void Stage()
        {
            // Each label's Animator sits on a separate sibling object under the canvas, not on the
            // label's own object.
            Add<RareLabel>("RareLabel", C).Anim = Add<Animator>("RareAnim", C);
            Add<UniqueLabel>("UniqueLabel", C).Anim = Add<Animator>("UniqueAnim", C);
            Txt("Lose", Add<LoseLabel>("LoseLabel", C).transform, "Defeat");
            Txt("Winner", Add<WinnerLabel>("WinnerLabel", C).transform, "Victory");
            Add<SceneOverlaper>("Overlaper", C).transform.localPosition = new Vector3(1625f, 0f, 0f);
            var ei = Add<EnemyInfoUI>("EnemyInfo", C);
            ei.NameText = Txt("EnemyName", ei.transform);
            ei.HealthText = Txt("EnemyHealth", ei.transform);

            // The camera is a root, not under the canvas; the plane gets its transform as
            // GameCamera.
            var cam = Add<Camera>("Camera");
            var plane = Add<ClickerSystemUpdater>("Plane", C);
            // Anchors from (0,0) to (1,1) stretch the plane over the whole canvas.
            var rt = (RectTransform)plane.transform;
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            plane.GameCamera = cam.transform;
            // SpellPointer has no parent, so it is another root.
            plane.ClickerEffectPointer = Go("SpellPointer").transform;
            var ep = Add<ElementsPanel>("Elements", C);
            string[] el = { "Thunder", "Blizzard", "Fire" };
            for (int i = 0; i < 3; i++)
            {
                // e is copied on each pass because the lambda would otherwise capture the shared
                // counter i, which is 3 by the time of a click and would index past the array.
                string e = el[i];
                // Buttons 0, 1 and 2 get Thunder, Blizzard and Fire in that order, so ep.Buttons
                // must already hold at least three slots.
                ep.Buttons[i] = Add<Image>(e, ep.transform);
                Click(ep.Buttons[i], () => ep.SelectElement(e));
            }
        }

        static void Top()
        {
            var t = Add<TopInfoUpdater>("TopInfo", C);
            t.HealthCounter = Txt("Health", t.transform);
            t.CoinsCounter = Txt("Coins", t.transform);
            t.BricksCounter = Txt("Bricks", t.transform);
            t.CoinsInd = Go("CoinsChange", t.transform);
            t.CoinsIndText = Txt("CoinsChangeText", t.CoinsInd.transform);
            t.BricksInd = Go("BricksChange", t.transform);
            t.BricksIndText = Txt("BricksChangeText", t.BricksInd.transform);
        }

        static void Options(bool shop)
        {
            var ob = Add<OptionsButton>("Options", C);
            ob.CanvasTrans = C;
            Click(ob, ob.OpenOptions);
            if (shop)
                Btn("OptionsShop", C, ob.OpenShop);
        }

        static void Ads(ADSUIButton.AdsType type)
        {
            var a = Add<ADSUIButton>("Ads", C);
            a.Type = type;
            a.CanvasTrans = C;
            a.ImageButton = Add<Image>("AdsImage", a.transform);
            a.TimerText = Txt("AdsTimer", a.transform);
            // Resources.Load gives null when the asset is missing, and the as cast keeps that
            // null.
            a.GreenButtonSprite = Resources.Load("UI/GreenButton", typeof(Sprite)) as Sprite;
            a.RedButtonSprite = Resources.Load("UI/RedButton", typeof(Sprite)) as Sprite;
            // Click puts the Button on the ADSUIButton's own object, so tapping "Ads" opens the
            // ads menu.
            Click(a, a.OpenADSMenu);
        }

        static void Message()
        {
            var g = Group("Message", C, 0f);
            var m = g.gameObject.AddComponent<SystemMessageUpdater>();
            m.canvasGroup = g;
            m.Trans = Small(g.transform);
            m.MessageLabel = Txt("MessageLabel", g.transform);
            m.MessageText = Txt("MessageText", g.transform);
            m.Buttons = Go("Buttons", g.transform);
            // Yes passes true to HideMessage; No and Close pass nothing.
            Btn("Yes", m.Buttons.transform, () => m.HideMessage(true));
            Btn("No", m.Buttons.transform, () => m.HideMessage());
            Btn("Close", g.transform, () => m.HideMessage());
        }

        #endregion

        #region Builder

        /// <summary>A root (left inactive until the scene is wired) or a child of parent.</summary>
        static GameObject Go(string name, Transform parent = null)
        {
            // Every object gets a RectTransform from the start, so it can sit under the canvas.
            var g = new GameObject(name, typeof(RectTransform));
            if (parent == null)
            {
                // A parentless object starts inactive and is recorded in Roots, for Build to
                // switch on at the end.
                g.SetActive(false);
                Roots.Add(g);
            }
            else
                g.transform.SetParent(parent, false);
            return g;
        }

        static T Add<T>(string name, Transform parent = null) where T : Component
        {
            var g = Go(name, parent);
            // Reusing an existing component matters for RectTransform, which Go has already added;
            // for every other type AddComponent runs.
            T c = g.GetComponent<T>();
            return c != null ? c : g.AddComponent<T>();
        }

        static Text Txt(string name, Transform parent, string text = "")
        {
            var t = Add<Text>(name, parent);
            t.text = text;
            return t;
        }

        static Button Btn(string name, Transform parent, UnityAction click)
        {
            var b = Add<Button>(name, parent);
            // Unlike a persistent call from Persist, a listener added here does not carry over to
            // copies made by Instantiate.
            b.onClick.AddListener(click);
            return b;
        }

        static void Click(Component c, UnityAction click)
        {
            c.gameObject.AddComponent<Button>().onClick.AddListener(click);
        }

        /// <summary>A persistent call, which a copy made by Instantiate keeps (aimed at the copy).</summary>
        static void Persist(Button b, Component target, string method)
        {
            b.onClick.AddPersistentCall(target, method, null);
        }

        static CanvasGroup Group(string name, Transform parent, float alpha)
        {
            var g = Add<CanvasGroup>(name, parent);
            g.alpha = alpha;
            // Both interactable and blocksRaycasts follow alpha: 0 gives a hidden group that takes
            // no input, and 1 a shown one.
            g.interactable = g.blocksRaycasts = alpha > 0;
            return g;
        }

        /// <summary>A pop-up's panel starts shrunk to nothing, as the pop-ups grow it when shown.</summary>
        static Transform Small(Transform t)
        {
            // Visible checks only activity and group alpha, so a shrunk panel's children are still
            // listed and tappable when their group's alpha is above zero.
            t.localScale = Vector3.zero;
            return t;
        }

        /// <summary>An inactive holder of row templates, which the code clones.</summary>
        static Transform Template(Transform parent)
        {
            var g = Go("Templates", parent);
            // The holder itself is switched off, not a root, so it stays off after Build activates
            // the roots, and everything under it is inactive in the hierarchy.
            g.SetActive(false);
            return g.transform;
        }

        static List<string> Names(int n)
        {
            var l = new List<string>();
            for (int i = 1; i <= n; i++)
                l.Add(i.ToString());
            return l;
        }

        #endregion
    }
}
