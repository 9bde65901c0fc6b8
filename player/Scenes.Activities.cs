using System;
using System.Collections.Generic;
using System.Linq;
using PrinoNo.AssFramework.App.Modules.Cameras.Model.DataHolders;
using PrinoNo.AssFramework.App.Modules.Cameras.Model.Enumerations;
using PrinoNo.CoreLib.Components.Activators;
using PrinoNo.CoreLib.Components.Conditions;
using PrinoNo.EnumLib.Model.Data;
using SelviVio.Activities.Components;
using SelviVio.Activities.Components.Conditions;
using SelviVio.Activities.Components.Items;
using SelviVio.Activities.Components.Providers;
using SelviVio.Activities.Entities.Triggered;
using SelviVio.Activities.Model.Data;
using SelviVio.Activities.Model.EnumAttributes;
using SelviVio.Activities.Model.Enumerations;
using SelviVio.Activities.Modules;
using SelviVio.Activities.Modules.Contacts.Components.Conditions;
using SelviVio.Activities.Modules.Contacts.Components.Items;
using SelviVio.Activities.Modules.Contacts.Entities;
using SelviVio.Activities.Modules.Contacts.Subviews;
using SelviVio.Activities.Modules.Flipchart.Components;
using SelviVio.Activities.Modules.Flipchart.Entities;
using SelviVio.Activities.Modules.Gathering.Components;
using SelviVio.Activities.Modules.Gathering.Entities;
using SelviVio.Activities.Modules.Gathering.Model.Data;
using SelviVio.Activities.Modules.Lottery.Components;
using SelviVio.Activities.Modules.Lottery.Entities;
using SelviVio.Activities.Modules.Marketing.Components.Items;
using SelviVio.Activities.Modules.Marketing.Entities;
using SelviVio.Activities.Modules.Polls.Components.Activators;
using SelviVio.Activities.Modules.Polls.Components.Items.Diagram;
using SelviVio.Activities.Modules.Polls.Components.Items.FigureColor;
using SelviVio.Activities.Modules.Polls.Components.Items.Settings;
using SelviVio.Activities.Modules.Polls.Components.Items.Table;
using SelviVio.Activities.Modules.Polls.Entities;
using SelviVio.Activities.Modules.Polls.Model.Data.Common;
using SelviVio.Activities.Modules.Polls.Model.DataHolders;
using SelviVio.Activities.Modules.Polls.Subviews;
using SelviVio.Activities.Modules.Presentations.Components.Conditions;
using SelviVio.Activities.Modules.Presentations.Components.Items;
using SelviVio.Activities.Modules.Presentations.Entities;
using SelviVio.Activities.Modules.Presentations.Subviews;
using SelviVio.Activities.Modules.Questions.Components;
using SelviVio.Activities.Modules.Questions.Entities;
using SelviVio.Activities.Modules.Questions.Model.Data;
using SelviVio.Activities.Modules.Questions.Subviews;
using SelviVio.Activities.Modules.Skirmish.Components;
using SelviVio.Activities.Modules.Skirmish.Components.Conditions;
using SelviVio.Activities.Modules.Skirmish.Components.Performers;
using SelviVio.Activities.Modules.Skirmish.Components.Providers;
using SelviVio.Activities.Modules.Skirmish.Entities;
using SelviVio.Activities.Modules.Timer.Components;
using SelviVio.Activities.Modules.Timer.Entities;
using SelviVio.Activities.Screens.Subviews.Activities;
using SelviVio.Activities.Screens.Subviews.Activities.Items;
using SelviVio.App.Modules.World.Model.DataHolders;
using SelviVio.App.Screens.Game.Admin.Subviews;
using SelviVio.App.Screens.Game.Gameplay;
using SelviVio.App.Screens.Game.Gameplay.Subviews.OtherUser;
using SelviVio.Core.Components.Conditions;
using SelviVio.Core.Constants;
using SelviVio.Core.Model.Users.Enumerations;
using SelviVio.Core.Modules.Localization.Components.Localizers;
using SelviVio.Core.Modules.Navigation.Components;
using SelviVio.Core.Modules.Navigation.Model.DataHolders;
using SelviVio.Core.Systems.Triggering.Components;
using SelviVio.Core.Systems.Triggering.Model.DataHolders;
using SelviVio.Core.Systems.Triggering.Model.Enumerations;
using SelviVio.Libs.GeometryLib.Model.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ContestQuestion = SelviVio.Activities.Modules.Questions.Model.DataHolders.QuestionHolder;
using ContestQuestionData = SelviVio.Activities.Modules.Questions.Model.DataHolders.QuestionData;
using Object = UnityEngine.Object;

namespace SelviVio.Player
{
    /// <summary>
    /// The game scene's activities: their names and module, and each activity with its world
    /// parts in the hall or the garden, its HUD panels under the gameplay screen and its admin list
    /// and settings panel under the admin panel. Each builder is public, so the tests build the
    /// same objects.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>The activities' names: a name's place is its activity id ("None", the enum's own first name, is not listed again).</summary>
        public static readonly string[] ActivityNames =
        {
            "None", "BusinessCards", "GreetingCards", "PicturesPoll", "MatrixPoll", "DiagramPoll", "TablePoll", "FigureColorPoll",
            "FinalTest", "Theme", "Presentation", "Contest", "Flipchart", "Gathering", "Paintball", "Snowballs", "Timer", "SponsorStand",
            "TeamDiagramPoll", "TeamTablePoll",
        };

        public const int BusinessCardsId = 1, GreetingCardsId = 2, PicturesPollId = 3, MatrixPollId = 4, DiagramPollId = 5, TablePollId = 6,
            FigureColorPollId = 7, FinalTestId = 8, ThemeId = 9, PresentationId = 10, ContestId = 11, FlipchartId = 12, GatheringId = 13,
            PaintballId = 14, SnowballsId = 15, TimerId = 16, SponsorStandId = 17, TeamDiagramPollId = 18, TeamTablePollId = 19;

        /// <summary>The event's own roles that the activities name, after the game's built-in ones.</summary>
        public const int CaptainRole = 12, RedTeamRole = 13, BlueTeamRole = 14, GreenTeamRole = 15, LotteryPlayerRole = 16, LotteryWinnerRole = 17;

        /// <summary>The lottery's special object, whose name follows the banner's and the fountain's.</summary>
        public const int LotteryObjectId = 3;

        /// <summary>The place where the gathering's items appear: the garden's ground, not shown on the map.</summary>
        public const int GatheringPlaceId = 4;

        /// <summary>The activity slots of the other user's panel, where the card buttons go.</summary>
        private const int OtherUserSlots = 1;

        /// <summary>The activities of the game scene, placed in the hall and the garden, under the gameplay screen and under the admin panel.</summary>
        private static void BuildActivities(Component game)
        {
            var hud = game.GetComponentInChildren<GameplayScreen>(true).transform;
            var locations = Object.FindObjectsOfType<LocationHolder>(true);
            var hall = locations.First(l => l._data._locationId == 1).transform;
            var garden = locations.First(l => l._data._locationId == GardenLocation).transform;
            var mainCamera = Object.FindObjectsOfType<CameraHolder>(true).First(c => c._data._cameraKind == CameraKind.Main).transform;

            ActivitiesCore(game.GetComponentInChildren<OtherUserTopSubview>(true).transform);
            Cards(hall, hud);
            Polls(hall, hud);
            Presentation(hall, hud);
            Contest(hall, hud);
            Flipchart(hall, hud);
            Lottery(hall);
            Timer(hall);
            Gathering(garden);
            Paintball(garden, hud, mainCamera);
            Snowballs(garden, hud, mainCamera);
            SponsorStand(garden);
            ActivitiesAdmin(game.GetComponentInChildren<AdminParentSubview>(true).transform);
        }

        /// <summary>
        /// The activities' names and CoreActivitiesModule, which adds the card buttons to the other
        /// user's panel (its activity slots, when a panel is given).
        /// </summary>
        public static CoreActivitiesModule ActivitiesCore(Transform otherUserPanel)
        {
            Put<ActivityEnumContainer>(null, c => c._items.AddRange(ActivityNames.Skip(1).Select(n => new EnumItem { _name = n })));
            var buttons = new List<GameObject>
            {
                CardButton<BusinessCardButtonItem, BusinessCardActivityStateCondition>("BusinessCardButton"),
                CardButton<GreetingCardButtonItem, GreetingCardActivityStateCondition>("GreetingCardButton"),
            };
            if (otherUserPanel != null)
                Put<ActivitiesSlots>(otherUserPanel, s => s.Set("_slotsId", OtherUserSlots));
            return Put<CoreActivitiesModule>(null, m => m.Set("_slotsItems", new List<SlotsData> { new SlotsData { _slotsId = OtherUserSlots, _prefabs = buttons } }));
        }

        /// <summary>A card button of the other user's panel, shown while its card activity runs.</summary>
        private static GameObject CardButton<TButton, TCondition>(string name) where TButton : Component where TCondition : BaseCondition
        {
            var root = new GameObject(name);
            var button = Put<TButton>(root.transform, b => b.Set("_button", b.GetComponent<Button>()));
            ShownWhile(root.transform, button.gameObject, go => go.AddComponent<TCondition>());
            return Host.MakePrefab(root);
        }

        /// <summary>
        /// Business and greeting cards: the activities with their card designs and the canvas that a
        /// received card is photographed on, and the card editors in the HUD.
        /// </summary>
        public static BusinessCardActivity Cards(Transform world, Transform hud)
        {
            var business = CardActivity<BusinessCardActivity>(world, BusinessCardsId, CardDesign("BusinessCardClassic", 350, 200), CardDesign("BusinessCardBold", 400, 220));
            CardActivity<GreetingCardActivity>(world, GreetingCardsId, CardDesign("GreetingCard", 300, 300));
            Put<CardsHudSubview>(hud, h => h.Set("_cardSubviews", new List<BaseCardTopSubview>
            {
                CardEditor<BusinessCardTopSubview>(h.transform), CardEditor<GreetingCardTopSubview>(h.transform),
            }));
            return business;
        }

        private static T CardActivity<T>(Transform world, int id, params CardItem[] designs) where T : Component
        {
            return Activity<T>(world, id, a =>
            {
                var canvas = Put<Canvas>(a.transform, null, "CardCanvas");
                var container = Put<CardsContainerItem>(canvas.transform, c => c.Set("_transformContainer", Frame(c.transform, "Frame", 400, 300)));
                canvas.gameObject.SetActive(false);
                a.Set("_cardItemPrefabs", designs.ToList()).Set("_canvasCard", canvas).Set("_cardsContainer", container);
            });
        }

        private static CardItem CardDesign(string name, int width, int height)
        {
            var card = Frame(null, name, width, height).gameObject.AddComponent<CardItem>()
                .Set("_recordTextureSize", new Vector2Int(width, height));
            card.Set("_texts", new List<TMP_Text> { Put<TextMeshProUGUI>(card.transform, null, "Text") });
            SceneBuilder.Fill(card, 0);
            return Host.MakePrefab(card);
        }

        private static BaseCardTopSubview CardEditor<T>(Transform hud) where T : BaseCardTopSubview =>
            Put<T>(hud, e => e.Set("_transformContainer", Frame(e.transform, "Card", 400, 300))
                .Set("_inputFields", new List<TMP_InputField> { Put<TMP_InputField>(e.transform, null, "InputMessage") }), null, false);

        /// <summary>
        /// The seven polls in the hall, the diagram, table and team figure-and-colour results on the
        /// hall's screens while their poll runs, and the polls' popups in the HUD.
        /// </summary>
        public static PollsHudSubview Polls(Transform world, Transform hud)
        {
            var blank = Blank();
            Activity<PicturesPollActivity>(world, PicturesPollId, a => a.Set("_data", new PicturesPollData
            {
                _question = "Pick the picture closest to your mood",
                _pictureAnswers = new List<PicturesPollData.PictureAnswer>
                {
                    new PicturesPollData.PictureAnswer { _sprite = blank, _result = "Calm" },
                    new PicturesPollData.PictureAnswer { _sprite = blank, _result = "Bold" },
                },
            }));
            Activity<MatrixPollActivity>(world, MatrixPollId, a =>
            {
                var questions = Questions(a.transform, ("Do you plan your day?", 1f, new int[0]), ("Do you try new routes?", 1f, new int[0]));
                var results = new GameObject("Results").transform;
                results.SetParent(a.transform, false);
                Put<MatrixResultHolder>(results, r => r._data = new MatrixResultData { _answers = new List<int> { 0, 0 }, _resultIndex = 0 });
                Put<MatrixResultHolder>(results, r => r._data = new MatrixResultData { _answers = new List<int> { 0, 2 }, _resultIndex = 1 });
                a.Set("_gameObjectQuestionsContainer", questions).Set("_gameObjectMatrixResultsContainer", results.gameObject)
                    .Set("_results", new List<string> { "Planner", "Explorer" });
            });
            var diagram = Activity<DiagramPollActivity>(world, DiagramPollId, a => a.Set("_prefabSettings", SettingsPrefab<DiagramPollSettingsItem>()));
            var table = TablePoll(world, TablePollId, false);
            // Their team variants: the captain answers for the team.
            var teamDiagram = Activity<DiagramPollActivity>(world, TeamDiagramPollId, a => a.Set("_prefabSettings", SettingsPrefab<DiagramPollSettingsItem>())
                .Set("_isForTeam", true).Set("_playerRoleCaptain", CaptainRole));
            var teamTable = TablePoll(world, TeamTablePollId, true);
            var sprites = new List<Sprite> { Blank(), Blank() };
            var colors = new List<Color> { Color.red, Color.blue };
            var figureColor = Activity<FigureColorPollActivity>(world, FigureColorPollId, a => a.Set("_prefabSettings", SettingsPrefab<FigureColorPollSettingsItem>())
                .Set("_sprites", sprites).Set("_colors", colors).Set("_playerRoleCaptain", CaptainRole));
            Activity<FinalPollActivity>(world, FinalTestId, a =>
            {
                a.transform.localPosition = new Vector3(6, 0, -6);
                a.Set("_gameObjectQuestionsContainer", Questions(a.transform, ("Which hall held the keynote?", 4f, new[] { 2 })));
                // The final test is offered to whoever stands at its desk.
                a.gameObject.AddComponent<TriggerCondition>().Set("_holder", PositionTrigger(a.transform, TriggerKind.ManyAtOnce, 4));
            });
            Activity<ThemeActivity>(world, ThemeId, a => a.Set("_prefabSettings", SettingsPrefab<ThemeSettingsItem>())
                .Set("_groups", new List<int> { RedTeamRole, BlueTeamRole, GreenTeamRole }));

            var teams = new List<int> { RedTeamRole, BlueTeamRole, GreenTeamRole };
            TeamActivator<TeamDiagramPollActivator>(teamDiagram.transform, TeamDiagramPollId, teams);
            TeamActivator<TeamTablePollActivator>(teamTable.transform, TeamTablePollId, teams);
            TeamActivator<TeamFigureColorPollActivator>(figureColor.transform, FigureColorPollId, teams);
            PollResults<DiagramVisualizerItem>(diagram.transform, DiagramPollId);
            PollResults<TableVisualizerItem>(table.transform, TablePollId);
            PollResults<DiagramVisualizerItem>(teamDiagram.transform, TeamDiagramPollId, v => v.Set("_teams", teams));
            PollResults<TableVisualizerItem>(teamTable.transform, TeamTablePollId, v => v.Set("_teams", teams));
            PollResults<FigureColorVisualizerItem>(figureColor.transform, FigureColorPollId,
                v => v.Set("_groups", new List<int> { RedTeamRole, BlueTeamRole }).Set("_sprites", sprites).Set("_colors", colors));
            return Put<PollsHudSubview>(hud);
        }

        private static TablePollActivity TablePoll(Transform world, int id, bool isForTeam) =>
            Activity<TablePollActivity>(world, id, a => a.Set("_prefabSettings", SettingsPrefab<TablePollSettingsItem>())
                .Set("_isForTeam", isForTeam).Set("_playerRoleCaptain", isForTeam ? CaptainRole : 0)
                .Set("_gameObjectQuestionsContainer", Questions(a.transform, ("How many halls has the expo?", 2f, new[] { 0 }), ("Which day is the keynote?", 3f, new[] { 1 }))));

        /// <summary>A team poll's activator, on for the teams' members while the poll runs: it starts the poll for them.</summary>
        private static void TeamActivator<T>(Transform activity, int id, List<int> teams) where T : Component =>
            ShownWhile(activity, Put<T>(activity).gameObject, Running(id), go => go.AddComponent<AnyPlayerRoleCondition>().Set("_ids", teams));

        /// <summary>A poll's results screen, shown while the poll runs.</summary>
        private static void PollResults<T>(Transform activity, int id, Action<T> set = null) where T : Component
        {
            var screen = Put<T>(activity, v => set?.Invoke(v), typeof(T).Name.Replace("VisualizerItem", "Results"));
            ShownWhile(activity, screen.gameObject, Running(id));
        }

        private static GameObject Questions(Transform activity, params (string question, float score, int[] right)[] questions)
        {
            var container = new GameObject("Questions").transform;
            container.SetParent(activity, false);
            foreach (var (question, score, right) in questions)
                Put<QuestionHolder>(container, q => q._data = new QuestionData
                {
                    _question = question, _answers = new List<string> { "Yes", "No", "Not sure" }, _rightAnswers = right.ToList(), _score = score,
                });
            return container.gameObject;
        }

        /// <summary>
        /// The presentation on the hall's big screen, shown once its slides are loaded, and the
        /// speaker's controls in the HUD with the button that opens them.
        /// </summary>
        public static PresentationActivity Presentation(Transform world, Transform hud)
        {
            var activity = Activity<PresentationActivity>(world, PresentationId, a => a.Set("_prefabSettings", SettingsPrefab<PresentationSettingsItem>())
                .Set("_playerRoleForControl", PlayerRoleIds.Speaker));
            var screen = Put<PresentationVisualizerItem>(activity.transform, v => v.Set("_activityId", PresentationId).Set("_slideItem", Slide(v.transform, 400, 200)), "Screen");
            ShownWhile(activity.transform, screen.gameObject, go => go.AddComponent<PresentationLoadedCondition>().Set("_activityId", PresentationId));

            var panel = Put<PresentationsHudSubview>(hud, h => h.Set("_presentationsTopSubview", Put<PresentationsTopSubview>(h.transform, t => t
                .Set("_slideItem", Slide(t.transform, 200, 100)).Set("_transformPresentation", Frame(t.transform, "Presentation", 200, 100))
                .Set("_transformPointer", Frame(t.transform, "Pointer", 8, 8)), null, false)));
            var button = Put<PresentationButtonItem>(panel.transform, b => b.Set("_button", b.GetComponent<Button>()), "PresentationButton");
            ShownWhile(panel.transform, button.gameObject, go => go.AddComponent<PresentationCanControlCondition>());
            return activity;
        }

        private static SlideItem Slide(Transform parent, float width, float height) =>
            Put<SlideItem>(parent, s =>
            {
                var presentation = Frame(s.transform, "Presentation", width, height);
                s.Set("_transformPresentation", presentation).Set("_transformPointer", Frame(presentation, "Pointer", 8, 8));
            });

        /// <summary>
        /// The questions contest: its questions in the hall, the contest that opens once a run for
        /// whoever has not answered yet, its scoreboard, and the contest panel in the HUD.
        /// </summary>
        public static ContestActivity Contest(Transform world, Transform hud)
        {
            var question = SceneBuilder.Prefab<ContentItem>("QuestionContent").gameObject;
            var answer = SceneBuilder.Prefab<AnswerContentItem>("AnswerContent").gameObject;
            var answers = Host.MakePrefab(new GameObject("Answers"));
            ContestQuestionData Question(string text, float score, int right) => new ContestQuestionData
            {
                _questionPrefab = question, _answersContainerPrefab = answers, _answerPrefab = answer, _score = score, _rightIndex = right,
                _question = new ContentData { _textId = text },
                _answers = new List<ContentData> { new ContentData { _textId = "Monday" }, new ContentData { _textId = "Tuesday" } },
            };
            var activity = Activity<ContestActivity>(world, ContestId, a =>
            {
                var questions = new GameObject("Questions").transform;
                questions.SetParent(a.transform, false);
                Put<ContestQuestion>(questions, q => q._data = Question("When does the expo open?", 2, 1));
                Put<ContestQuestion>(questions, q => q._data = Question("When is the awards night?", 3, 0));
                a.Set("_prefabSettings", SettingsPrefab<ContestSettingsItem>()).Set("_questionsContainer", questions.gameObject).Set("_numScores", 2)
                    .Set("_scoreKinds", new List<ScoreKind> { ScoreKind.Default, ScoreKind.Time }).Set("_visual2ScoreMultipliers", new List<int> { 17, -1 });
            });
            var activator = Part<ContestActivator, ContestActivityIdProvider>(activity.transform);
            ShownWhile(activity.transform, activator.gameObject, go => go.AddComponent<ContestActivityStateCondition>());
            Scoreboard<ContestActivityIdProvider, ContestActivityStateCondition>(activity.transform);
            Put<QuestionsHudSubview>(hud, h => h.Set("_contestSubview", Part<ContestTopSubview, ContestActivityIdProvider>(h.transform, false)));
            return activity;
        }

        /// <summary>A component of an activity's parts with the id provider of its activity.</summary>
        private static T Part<T, TProvider>(Transform parent, bool active = true) where T : Component where TProvider : ActivityIdProvider =>
            Put<T>(parent, p => p.Set("_activityIdProvider", p.gameObject.AddComponent<TProvider>()), null, active);

        /// <summary>An activity's scoreboard, shown while the activity runs.</summary>
        private static void Scoreboard<TProvider, TCondition>(Transform activity) where TProvider : ActivityIdProvider where TCondition : BaseCondition =>
            Scoreboard<TProvider>(activity, go => go.AddComponent<TCondition>());

        private static void Scoreboard<TProvider>(Transform activity, Action<GameObject> shownWhile) where TProvider : ActivityIdProvider
        {
            var row = Host.MakePrefab(Put<ScoreboardRowItem>(null, r => r.Set("_textScores", new List<BaseTextLocalizer> { Put<TextProLocalizer>(r.transform, null, "Score") }), "ScoreRow"));
            var board = Part<ScoreboardItem, TProvider>(activity, b => b.Set("_rowPrefab", row));
            ShownWhile(activity, board.gameObject, shownWhile);
        }

        private static T Part<T, TProvider>(Transform parent, Action<T> set) where T : Component where TProvider : ActivityIdProvider =>
            Put<T>(parent, p =>
            {
                p.Set("_activityIdProvider", p.gameObject.AddComponent<TProvider>());
                set(p);
            });

        /// <summary>
        /// The flipchart in the hall with its cards and backgrounds; the red team's board opens in
        /// the HUD for its members in the hall while the flipchart runs.
        /// </summary>
        public static FlipchartActivity Flipchart(Transform world, Transform hud)
        {
            var activity = Activity<FlipchartActivity>(world, FlipchartId, a =>
            {
                Transform Side(string name, params string[] cards)
                {
                    var side = new GameObject(name).transform;
                    side.SetParent(a.transform, false);
                    foreach (var card in cards)
                        Put<Button>(side, b =>
                        {
                            b.gameObject.AddComponent<FlipchartCard>();
                            Put<TextMeshProUGUI>(b.transform, t => t.text = card);
                        }, card);
                    return side;
                }
                var settings = SettingsPrefab<FlipchartCustomViewSettings>(s => Options(s, "_dropdownInitialPosition", "Left", "Right"));
                // The selected card's editors sit in the part that the panel shows once a card is selected.
                Under(settings.GetComponent<FlipchartCustomViewSettings>(), "_selectedCardEditingElements", "_textSelectedCardContent", "_colorSelectorItem", "_dropdownInitialPosition");
                a.Set("_prefabSettings", settings)
                    .Set("_question", "Sort them").Set("_leftCards", Side("LeftCards", "Late delivery", "New supplier")).Set("_rightCards", Side("RightCards", "Price rise"))
                    .Set("_spritesBackgrounds", new[] { Blank() });
            });
            var editing = new GameObject("Editing");
            editing.transform.SetParent(activity.transform, false);
            var show = ShownWhile(activity.transform, editing, Role(RedTeamRole), Running(FlipchartId), go => go.AddComponent<RoomCondition>().Set("_roomId", 1));
            editing.AddComponent<FlipchartEditingActivator>().Set("_playerRoleCondition", show.GetComponent<PlayerRoleCondition>())
                .Set("_roomCondition", show.GetComponent<RoomCondition>());
            Put<FlipchartEditingHudSubview>(hud);
            return activity;
        }

        /// <summary>The gathering: its items appear on the garden's ground, and whoever walks onto one scores.</summary>
        public static GatheringActivity Gathering(Transform world)
        {
            var place = Put<LocationHolder>(world, l =>
            {
                l._data._locationId = GatheringPlaceId;
                l._data._isVisibleOnMap = false;
                l._data._zone._transform = l.transform;
                l._data._zone._bounds = new Bounds(Vector3.zero, new Vector3(6, 0, 6));
            }, "GatheringPlace");
            var item = new GameObject("GatheringItem");
            var gathered = new GameObject("Gathered");
            gathered.transform.SetParent(item.transform, false);
            gathered.SetActive(false);
            var finished = new GameObject("Finished");
            finished.transform.SetParent(item.transform, false);
            finished.SetActive(false);
            item.AddComponent<TriggerCondition>().Set("_holder", PositionTrigger(item.transform, TriggerKind.ManyAtOnce, 1));
            item.AddComponent<GatheringEntity>().Set("_gameObjectDestroyerByTrigger", gathered).Set("_gameObjectDestroyerByGameFinished", finished);
            Host.MakePrefab(item);
            var activity = Activity<GatheringActivity>(place.transform, GatheringId, a => a.Set("_prefabSettings", SettingsPrefab<GatheringSettingsItem>())
                .Set("_numRows", 3).Set("_spawnGroups", new List<SpawnGroup>
                {
                    new SpawnGroup { _locationId = GatheringPlaceId, _prefabs = new List<GameObject> { item }, _numToSpawn = 2, _maxNumToReSpawn = 1 },
                }));
            Scoreboard<GatheringActivityIdProvider, GatheringActivityStateCondition>(activity.transform);
            return activity;
        }

        /// <summary>
        /// The lottery in the hall: a special object that the admin switches on for everyone,
        /// which then starts a draw that the SuperAdmin holds; its board shows the winner.
        /// </summary>
        public static LotteryEntity Lottery(Transform world)
        {
            var board = Put<LotteryVisualizer>(world, v =>
            {
                var crown = new GameObject("Crown");
                crown.transform.SetParent(v.transform, false);
                crown.SetActive(false);
                v.Set("_gameObjectsToShowWhenFinish", new List<GameObject> { crown });
            }, "LotteryBoard");
            var draw = SpecialObject("Lottery", Vector3.zero, LotteryObjectId, 0, SpecialObjectData.ActivationMode.Server, world);
            var lottery = Put<LotteryEntity>(draw.transform, l => l.Set("_lotteryPlayerRoleId", LotteryPlayerRole).Set("_lotteryWinnerRoleId", LotteryWinnerRole)
                .Set("_lotteryAdminRoleId", PlayerRoleIds.SuperAdmin).Set("_lotteryVisualizers", new List<LotteryVisualizer> { board }));
            draw.SetActive(false);
            return lottery;
        }

        /// <summary>
        /// Paintball in the garden: the rifle's sight on the main camera, the shots and splashes,
        /// the ammunition in the HUD and the scoreboard, while it runs.
        /// </summary>
        public static PaintballActivity Paintball(Transform world, Transform hud, Transform camera)
        {
            var activity = Activity<PaintballActivity>(world, PaintballId, a => a.Set("_prefabSettings", SettingsPrefab<PaintballSettingsItem>()));
            var sight = Part<BulletsStrikingPerformer, PaintballActivityIdProvider>(camera, s => s.Set("_transformRifleSight", s.transform));
            var bullet = Part<BulletPerformer, PaintballActivityIdProvider>(null, b => b.name = "Bullet");
            Host.MakePrefab(bullet);
            var shots = Part<BulletsSpawningPerformer, PaintballActivityIdProvider>(activity.transform, s => s.Set("_bulletPrefab", bullet)
                .Set("_splashPrefab", Host.MakePrefab(new GameObject("Splash"))).Set("_paintingTrace", Host.MakePrefab(new GameObject("PaintTrace"))));
            var ammo = Part<InventoryItem, PaintballActivityIdProvider>(hud, i => i.Set("_useUserAction", true));
            // A barricade that the shots paint, on the activity's layer: 1 m thick, 4 m wide and high.
            var barricade = new GameObject("Barricade") { layer = LayerMask.NameToLayer("Activities0") };
            barricade.transform.SetParent(activity.transform, false);
            barricade.transform.localPosition = new Vector3(0, 1, 2.5f);
            barricade.transform.localRotation = Quaternion.Euler(0, 90, 0);
            barricade.transform.localScale = new Vector3(1, 4, 4);
            barricade.AddComponent<BoxCollider>();
            ShownWhile(activity.transform, new[] { sight.gameObject, shots.gameObject, ammo.gameObject }, go => go.AddComponent<PaintballActivityStateCondition>());
            Scoreboard<PaintballActivityIdProvider, PaintballActivityStateCondition>(activity.transform);
            return activity;
        }

        /// <summary>
        /// On a character's avatar, while paintball runs: the paint that shows where its user was hit
        /// this run, half of it after the first hit and all of it from the second.
        /// </summary>
        private static void Painting(Component character)
        {
            Texture2D Paint(Color32 left, Color32 right)
            {
                var texture = new Texture2D(2, 1);
                texture.SetPixels32(new[] { left, right });
                return texture;
            }
            var avatar = ((Component)character.Get("_avatarVisualizer")).transform;
            var painting = Part<PaintingPerformer, PaintballActivityIdProvider>(avatar, p => p.Set("_textureDetail", Paint(Color.red, Color.red))
                .Set("_texturesDetailMask", new List<Texture2D> { Paint(Color.white, Color.black), Paint(Color.white, Color.white) }));
            ShownWhile(avatar, painting.gameObject, go => go.AddComponent<PaintballActivityStateCondition>());
        }

        /// <summary>The timer in the hall, with its countdown on the hall's screen while it runs.</summary>
        public static TimerActivity Timer(Transform world)
        {
            var activity = Activity<TimerActivity>(world, TimerId, a => a.Set("_prefabSettings", SettingsPrefab<TimerSettingsItem>()));
            var countdown = Part<TimerVisualizerItem, TimerActivityIdProvider>(activity.transform, v => v.name = "Countdown");
            ShownWhile(activity.transform, countdown.gameObject, go => go.AddComponent<TimerActivityStateCondition>());
            return activity;
        }

        /// <summary>The sponsor's stand, the garden's lawn: whoever steps onto it while it runs is offered the sponsor's page.</summary>
        public static UrlActivity SponsorStand(Transform world)
        {
            return Activity<UrlActivity>(world, SponsorStandId, a =>
            {
                var stand = new GameObject("Stand");
                stand.transform.SetParent(a.transform, false);
                stand.AddComponent<TriggerCondition>().Set("_holder", PositionTrigger(stand.transform, TriggerKind.ManyAtOnce, 6));
                a.Set("_prefabSettings", SettingsPrefab<UrlSettingsItem>(s => Options(s, "_dropdownBrowser", "Internal", "External", "Both")))
                    .Set("_actionEntity", stand.AddComponent<ActionEntity>());
                stand.SetActive(false);
            });
        }

        /// <summary>One activities list per activity kind under the admin panel.</summary>
        public static void ActivitiesAdmin(Transform adminPanel)
        {
            foreach (ActivityKind kind in Enum.GetValues(typeof(ActivityKind)))
                Put<ActivitiesAdminSubview>(adminPanel, s => s.Set("_activityKind", kind), "Activities" + kind);
        }

        //__________________________________________________________________________________________

        /// <summary>
        /// An object with its component: the references that the scene names are set first, then
        /// the rest are filled as the scene file holds them.
        /// </summary>
        private static T Put<T>(Transform parent, Action<T> set = null, string name = null, bool active = true) where T : Component
        {
            var go = new GameObject(name ?? typeof(T).Name);
            if (parent != null) go.transform.SetParent(parent, false);
            var component = go.AddComponent<T>();
            set?.Invoke(component);
            SceneBuilder.Fill(component, 0);
            go.SetActive(active);
            return component;
        }

        /// <summary>An activity entity, running under the conditions on its own object.</summary>
        private static T Activity<T>(Transform parent, int id, Action<T> set = null) where T : Component =>
            Put<T>(parent, a =>
            {
                a.Set("_activityId", id).Set("_conditionsToRun", a.gameObject.AddComponent<ConditionsContainer>());
                set?.Invoke(a);
            }, ActivityNames[id]);

        /// <summary>A settings panel prefab that the admin's activities list opens for an activity.</summary>
        private static GameObject SettingsPrefab<T>(Action<T> set = null) where T : BaseSettingsItem
        {
            var item = Put<T>(null, set);
            return Host.MakePrefab(item.gameObject);
        }

        private static void Options(Component item, string field, params string[] options)
        {
            var dropdown = Put<TMP_Dropdown>(item.transform, null, field.TrimStart('_'));
            dropdown.AddOptions(options.ToList());
            item.Set(field, dropdown);
        }

        /// <summary>
        /// An activator beside the objects that shows them while its conditions hold (the objects
        /// wait hidden until then); its conditions are added by the given setups.
        /// </summary>
        private static GameObject ShownWhile(Transform parent, GameObject shown, params Action<GameObject>[] conditions) =>
            ShownWhile(parent, new[] { shown }, conditions);

        private static GameObject ShownWhile(Transform parent, GameObject[] shown, params Action<GameObject>[] conditions)
        {
            var go = new GameObject("ShownWhile");
            go.transform.SetParent(parent, false);
            go.AddComponent<ConditionsContainer>();
            var activator = go.AddComponent<ActionGameObjectsActivator>().Set("_gameObjectsToActivate", shown.ToList());
            go.AddComponent<ActivatorEntity>().Set("_gameObjectsActivator", activator);
            foreach (var condition in conditions) condition(go);
            foreach (var o in shown) o.SetActive(false);
            return go;
        }

        private static Action<GameObject> Running(int activityId) =>
            go => go.AddComponent<ActivityStateCondition>().Set("_activityId", activityId);

        private static Action<GameObject> Role(int roleId) =>
            go => go.AddComponent<PlayerRoleCondition>().Set("_userIdProviderMode", UserIdProviderMode.UseCurrentUserId).Set("_requestedPlayerRoleId", roleId);

        /// <summary>A trigger around the object that holds while my character stands within the square of the given side.</summary>
        private static TriggerHolder PositionTrigger(Transform at, TriggerKind kind, float side)
        {
            var holder = at.gameObject.AddComponent<TriggerHolder>();
            holder._data = new TriggerData
            {
                _detectMode = TriggerDetectMode.CharacterPosition,
                _kind = kind,
                _useZoneConstraint = true,
                _zone = new ZoneData { _transform = at, _bounds = new Bounds(Vector3.zero, new Vector3(side, 4, side)) },
            };
            return holder;
        }

        private static RectTransform Frame(Transform parent, string name, float width, float height)
        {
            var rect = new GameObject(name).AddComponent<RectTransform>();
            if (parent != null) rect.SetParent(parent, false);
            rect.sizeDelta = new Vector2(width, height);
            return rect;
        }

        private static Sprite Blank() => Sprite.Create(new Texture2D(4, 4), new UnityEngine.Rect(0, 0, 4, 4), Vector2.one * 0.5f);
    }
}
