// The host's frame loop and input: turns typed commands into the input and button clicks a player
// would give, runs the frame loop on game time and prints what the camera sees.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Character;
using Game.Finish;
using Game.TouchManager;
using Photon.Chat.Demo;
using Photon.Pun;
using Realtime;
using Title;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    public class GameHost
    {
        readonly bool mobile;

        public GameHost(bool mobile = false, bool rateJudge = false)
        {
            this.mobile = mobile;
            Application.isMobilePlatform = mobile;
            Scenes.RateJudge = rateJudge;
            Scenes.Register();
            SceneManager.LoadNow("TitleScene");
            FrameLoop.RunFrame();
        }

        /// <summary>Runs one command line; returns what it prints besides the game's own log lines.</summary>
        public string Execute(string line)
        {
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) return "";
            var rest = line.Trim().Substring(words[0].Length).Trim();
            switch (words[0])
            {
                case "wait": FrameLoop.Run(Number(words[1])); return "";
                case "look": return Look();
                case "name":
                    Find<ReUserName>(o => Field<TMP_InputField>(o, "cardNameText").text = rest, o => o.setName()); return "";
                case "modes": return Find<ModeChoosePanelManager>(o => o.OnViewPanel());
                case "back": return Find<ModeChoosePanelManager>(o => o.OnHidePanel());
                case "play": return Find<PlaySceneLoad>(o => { if (words[1] == "2") o.twicePlayerMode(); else o.fourthPlayerMode(); });
                case "load": SceneManager.LoadScene(rest); FrameLoop.RunFrame(); return "";
                case "key":
                    Input.PressKey(words[1] switch { "w" => KeyCode.W, "a" => KeyCode.A, "s" => KeyCode.S, _ => KeyCode.D });
                    FrameLoop.RunFrame(); return "";
                case "button":
                    return Find<CharactersPosManager>(o =>
                    {
                        switch (words[1])
                        {
                            case "up": o.OnButton_up(); break;
                            case "down": o.OnButton_down(); break;
                            case "left": o.OnButton_left(); break;
                            default: o.OnButton_right(); break;
                        }
                    });
                case "click": return Click(Cell(words[1], words[2]));
                case "flick": return Flick(Direction(words[1]) * 100);
                case "skill": return Skill(new Vector2(Number(words[1]), Number(words[2])));
                case "pinch": return Pinch(Number(words[1]), Number(words[2]));
                case "drag": return Drag(new Vector2(Number(words[1]), Number(words[2])));
                case "menu": return Find<GameStopMenue>(o => o.OnStopBottun());
                case "close": return Find<GameStopMenue>(o => o.OnCloseMenue());
                case "title": return Find<GameStopMenue>(o => o.OnReturnTitleBottun());
                case "retire": return Find<GameFinishJudge>(o => o.OnRetireBottun());
                case "join": PhotonNetwork.SimulateRemotePlayerJoin(rest); FrameLoop.RunFrame(); return "";
                case "drop": PhotonNetwork.SimulateConnectionDrop(); FrameLoop.RunFrame(); return "";
                case "channel":
                    return Find<ChannelSelector>(o => { o.SetChannel(rest); o.OnPointerClick(new PointerEventData()); });
                default: return $"unknown command: {words[0]}";
            }
        }

        static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

        static Vector2 Direction(string name) => name switch
        {
            "up" => Vector2.up, "down" => Vector2.down, "left" => Vector2.left, _ => Vector2.right,
        };

        /// <summary>Calls the scene's component of that type, then runs a frame.</summary>
        static string Find<T>(params Action<T>[] actions) where T : UnityEngine.Object
        {
            var target = UnityEngine.Object.FindObjectOfType<T>();
            if (target == null) return $"no {typeof(T).Name} in this scene";
            foreach (var action in actions) action(target);
            FrameLoop.RunFrame();
            return "";
        }

        static T Field<T>(object target, string name) =>
            (T)target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(target);

        static Vector2 Cell(string x, string y) =>
            Camera.main.WorldToScreenPoint(new Vector3(Number(x), Number(y), 0));

        static Vector2 ScreenCenter => new Vector2(Screen.width / 2f, Screen.height / 2f);

        string Click(Vector2 point)
        {
            if (mobile)
            {
                Touches(new Touch { position = point, phase = TouchPhase.Began });
                Touches(new Touch { position = point, phase = TouchPhase.Ended });
            }
            else
            {
                Input.SetMouse(point, down: true, up: false);
                FrameLoop.RunFrame();
                Input.SetMouse(point, down: false, up: true);
                FrameLoop.RunFrame();
            }
            return "";
        }

        string Flick(Vector2 move)
        {
            if (!mobile) return "flick needs --mobile";
            Touches(new Touch { position = ScreenCenter, phase = TouchPhase.Began });
            Touches(new Touch { position = ScreenCenter + move, phase = TouchPhase.Ended });
            return "";
        }

        /// <summary>One finger moved over five frames.</summary>
        string Drag(Vector2 move)
        {
            if (!mobile) return "drag needs --mobile";
            for (int i = 0; i <= 5; i++)
            {
                var phase = i == 0 ? TouchPhase.Began : i == 5 ? TouchPhase.Ended : TouchPhase.Moved;
                Touches(new Touch { position = ScreenCenter + move * (i / 5f), phase = phase });
            }
            return "";
        }

        /// <summary>Two fingers from d1 to d2 pixels apart over five frames.</summary>
        string Pinch(float d1, float d2)
        {
            if (!mobile) return "pinch needs --mobile";
            for (int i = 0; i <= 5; i++)
            {
                var phase = i == 0 ? TouchPhase.Began : i == 5 ? TouchPhase.Ended : TouchPhase.Moved;
                var half = (d1 + (d2 - d1) * i / 5f) / 2;
                Touches(new Touch { position = ScreenCenter + Vector2.left * half, phase = phase, fingerId = 0 },
                    new Touch { position = ScreenCenter + Vector2.right * half, phase = phase, fingerId = 1 });
            }
            return "";
        }

        static void Touches(params Touch[] touches)
        {
            Input.SetTouches(touches);
            Input.mousePosition = touches[0].position;
            FrameLoop.RunFrame();
        }

        /// <summary>Presses the joystick, drags it by the given share of its range for a frame, releases it.</summary>
        static string Skill(Vector2 drag)
        {
            var joystick = UnityEngine.Object.FindObjectOfType<JoyStickInputProvider>();
            if (joystick == null || !joystick.gameObject.activeInHierarchy) return "the joystick is hidden";
            var center = new Vector2(Screen.width * 0.8f, Screen.height * 0.15f);
            var pointer = new PointerEventData { position = center };
            joystick.OnPointerDown(pointer);
            pointer.position = center + drag * joystick.HandleRange;
            joystick.OnDrag(pointer);
            FrameLoop.RunFrame();
            var marker = UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().FirstOrDefault(r => r.name.StartsWith("SkillRange") && r.gameObject.activeInHierarchy);
            var shown = marker == null ? "range marker hidden"
                : $"range marker '{marker.sprite?.name}' at {marker.transform.position.x:0.#},{marker.transform.position.y:0.#} scale {marker.transform.localScale.x:0.##}";
            joystick.OnPointerUp(pointer);
            FrameLoop.RunFrame();
            return shown;
        }

        /// <summary>
        /// The field as the camera sees it, top row first: the first letter of the nearest visible
        /// sprite's name on each cell, '.' where none, ' ' outside the view; then the active panels
        /// and every active text.
        /// </summary>
        public static string Look()
        {
            var text = new StringBuilder();
            var cam = Camera.main;
            if (cam != null && SceneManager.GetActiveScene().name == "GameScene")
            {
                var half = new Vector2(cam.orthographicSize * Screen.width / Screen.height, cam.orthographicSize);
                var center = (Vector2)cam.transform.position;
                var sprites = UnityEngine.Object.FindObjectsOfType<SpriteRenderer>()
                    .Where(r => r.sprite != null && r.gameObject.activeInHierarchy && r.color.a > 0.01f)
                    .GroupBy(r => (Mathf.RoundToInt(r.transform.position.x), Mathf.RoundToInt(r.transform.position.y)))
                    .ToDictionary(g => g.Key, g => g.OrderBy(r => r.transform.position.z).First().sprite.name);
                text.AppendLine($"camera {center.x:0.#},{center.y:0.#} size {cam.orthographicSize:0.#}");
                for (int y = StageParameter.yLength - 1; y >= 0; y--)
                {
                    for (int x = 0; x < StageParameter.xLength; x++)
                    {
                        var inView = Mathf.Abs(x - center.x) <= half.x + 0.5f && Mathf.Abs(y - center.y) <= half.y + 0.5f;
                        text.Append(!inView ? ' ' : sprites.TryGetValue((x, y), out var name) && name.Length > 0 ? name[0] : '.');
                    }
                    text.AppendLine();
                }
            }
            text.AppendLine("panels: " + string.Join(", ", Scenes.Panels.Where(p => p != null && p.activeInHierarchy).Select(p => p.name)));
            var texts = UnityEngine.Object.FindObjectsOfType<TextMeshProUGUI>().Select(t => (t.gameObject, t.text))
                .Concat(UnityEngine.Object.FindObjectsOfType<TextMeshPro>().Select(t => (t.gameObject, t.text)))
                .Concat(UnityEngine.Object.FindObjectsOfType<TMP_InputField>().Select(t => (t.gameObject, t.text)))
                .Concat(UnityEngine.Object.FindObjectsOfType<Text>().Select(t => (t.gameObject, t.text)));
            foreach (var (obj, value) in texts)
            {
                if (obj.activeInHierarchy && !string.IsNullOrEmpty(value)) text.AppendLine($"{obj.name}: {value}");
            }
            return text.ToString();
        }
    }
}
