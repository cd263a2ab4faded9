using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Linq;

using PRIROVEL.Engine;
using PRIROVEL.DSS;
/// <summary>
/// A component is filled either by the static Create methods, which load the data and set created
/// so Start does nothing, or by Start itself, which loads from the serialized dssname and animname
/// when the component was placed in a scene.
/// </summary>
public class SpriteStudio : MonoBehaviour
{
    /// <summary>
    /// Event callback that checkEventRange invokes with this component and the param stored in the
    /// event.
    /// </summary>
    public delegate void DSSEventHandler(SpriteStudio ss, object param);
    /// <summary>
    /// Receives the text that parseScript gathered after a "cmd" token, passed on by cmdCmd.
    /// </summary>
    public delegate void SSAXCommandDelegate(SpriteStudio ss, String str);
    /// <summary>
    /// A scheduled callback; afterUpdate false fires in UpdateWithDelta before the parts are
    /// evaluated, true fires after setSSWork and calcInherit have run for that frame.
    /// </summary>
    public class DSSEvent
    {
        public DSSEventHandler handler;
        public object param;
        public bool afterUpdate;

        public DSSEvent(DSSEventHandler h, object p, bool u = false)
        {
            handler = h;
            param = p;
            afterUpdate = u;
        }
    }
    /// <summary>
    /// Events keyed by time in seconds; the sorted list lets beforeEvent binary-search the keys,
    /// and keys must be unique, so AddEvent moves a colliding time forward by 0.001 s.
    /// </summary>
    SortedList<float, DSSEvent> eventList;
    /// <summary>
    /// SSAX_CMD:command event callback, SSAX_GOTO:don't care
    /// </summary>
    public SSAXCommandDelegate CommandDelegate;

    /// <summary>
    /// UpdateWithDelta multiplies the frame delta by speed; SetSpeed(sp, time) also starts spTime,
    /// after which speed returns to 1.
    /// </summary>
    private float speed = 1.0f;
    /// <summary>
    /// ppScale multiplies part positions and zooms in applySSWork; when ppXscale is not 1, x is
    /// pulled by (refObject local x + ppXofs) * (1 - ppXscale), e.g. 100 * 0.2 = 20 for ppXscale
    /// 0.8.
    /// </summary>
    private float ppScale = 1.0f;
    private float ppXscale = 1.0f;
    /// <summary>
    /// xofs is the base x added to every vertex in applySSWork; both offsets also enter
    /// GetPartsRect, GetPosX and GetPosY.
    /// </summary>
    public float xofs = 0;
    public float yofs = 0;

    /// <summary>
    /// Bits of parts.flag telling initWithData which attribute keyframe blocks follow the part
    /// record; the blocks are read in the order of the if chain there (CELL first, SNDF last), not
    /// in bit order, so the file must follow that order.
    /// </summary>
    public const uint HAVE_POSX = 0x00000001;
    public const uint HAVE_POSY = 0x00000002;
    public const uint HAVE_ANGL = 0x00000004;
    public const uint HAVE_SCAX = 0x00000008;
    public const uint HAVE_SCAY = 0x00000010;
    public const uint HAVE_TRAN = 0x00000020;
    public const uint HAVE_PRIO = 0x00000040;
    public const uint HAVE_FLPH = 0x00000080;
    public const uint HAVE_FLPV = 0x00000100;
    public const uint HAVE_HIDE = 0x00000200;
    public const uint HAVE_PCOL = 0x00000400;
    public const uint HAVE_PALT = 0x00000800;
    public const uint HAVE_VERT = 0x00001000;
    public const uint HAVE_UDAT = 0x00002000;
    public const uint HAVE_IMGX = 0x00004000;
    public const uint HAVE_IMGY = 0x00008000;
    public const uint HAVE_IMGW = 0x00010000;
    public const uint HAVE_IMGH = 0x00020000;
    public const uint HAVE_ORFX = 0x00040000;
    public const uint HAVE_ORFY = 0x00080000;
    public const uint HAVE_SNDF = 0x00100000;
    public const uint HAVE_CELL = 0x00200000;
    /// <summary>
    /// IMAGE_FLIP turns on FLAG_IMGFLIP in the part, SSA_VER5 picks the first branch of
    /// calcInherit, and COLOR_OVERRIDE, set by OverrideColor, stops PCOL keyframes and applySSWork
    /// from overwriting the part's vertex colors.
    /// </summary>
    public const uint IMAGE_FLIP = 0x01000000;
    public const uint SSA_VER5 = 0x04000000;
    public const uint COLOR_OVERRIDE = 0x40000000;
    public const uint FLAG_INHERIT = 0x80000000;

    /// <summary>
    /// checkMagic compares the fourth file byte with this value; a mismatch is logged but loading
    /// goes on.
    /// </summary>
    const byte DSS_VERSION = 52;

    /// <summary>
    /// Serialized so a component placed in a scene can load its data in Start; the Create methods
    /// fill them in after a successful build.
    /// </summary>
    [SerializeField]
    private string dssname = null;
    [SerializeField]
    private string animname = null;
    /// <summary>
    /// Set by the Create methods and DeepCopy; Start returns at once when true so the data is not
    /// loaded a second time.
    /// </summary>
    private bool created = false;
    /// <summary>
    /// When isFixedDelta is set, Update passes fixedDelta to UpdateWithDelta instead of
    /// Time.deltaTime.
    /// </summary>
    private bool isFixedDelta = false;
    private float fixedDelta;
    /// <summary>
    /// Seconds left on a temporary speed from SetSpeed(sp, time); it counts down with
    /// Time.deltaTime even while a fixed delta drives playback.
    /// </summary>
    private float spTime = 0f;

    /// <summary>
    /// Playback position in seconds; totalTime from the animation header is compared against it as
    /// the end of the animation.
    /// </summary>
    private float time = 0;
    private float totalTime = 0;
    /// <summary>
    /// inTime, loopTime and outTime come from "#in", "#loop" and "#out" user-data strings on the
    /// ROOT part; the state starts at NA and createSub moves it to IN when a loop or out marker is
    /// nonzero.
    /// </summary>
    private INOUT inoutState = INOUT.NA;
    private float inTime = 0, loopTime = 0, outTime = 0;
    /// <summary>
    /// Frames per second from the header, used to convert between seconds and frames in GetFrame,
    /// SetFrame, IsFinalFrame and EnableFixedDelta.
    /// </summary>
    private byte fps = 0;
    /// <summary>
    /// Header flag byte; LateUpdate sorts drawn parts by priority when bit 1 is set.
    /// </summary>
    private byte flag = 0;
    private byte name1 = 0;
    /// <summary>
    /// Read from the header as the count of part records; createSub decrements it once after
    /// loading because the ROOT part is not added to parts, and later loops use it as the number of
    /// entries in parts.
    /// </summary>
    private short numParts = 0;
    /// <summary>
    /// Starts from the ROOT part's transparency and multiplies each part's tran when alpha is
    /// written to texCoords2.
    /// </summary>
    private float transparency = 1.0f;
    /// <summary>
    /// When set, UpdateWithDelta wraps time back by totalTime instead of using the in/loop/out
    /// logic.
    /// </summary>
    private bool loop = false;
    /// <summary>
    /// Acted on by UpdateWithDelta once time passes totalTime without loop: autoHide deactivates
    /// the GameObject, autoDestroy destroys it.
    /// </summary>
    private bool autoHide = false;
    private bool autoDestroy = false;
    /// <summary>
    /// Only stored and read back through setXFlag, getXFlag and DeepCopy.
    /// </summary>
    private int xflag = 0;

    /// <summary>
    /// Chooses which debug lines LateUpdate draws: part outlines, hit areas or none.
    /// </summary>
    [NonSerialized]
    public SpriteStudioDebugDisp DebugDisp = SpriteStudioDebugDisp.None;

    /// <summary>
    /// When false, LateUpdate runs no applySSWork with textures and a rebuild leaves the mesh with
    /// no vertex data.
    /// </summary>
    private bool visible = true;

    /// <summary>
    /// 現在再生中のアニメーションの番号
    /// </summary>
    public int anim_no { get; private set; }

    /// <summary>
    /// Wraps handler and param into a DSSEvent; a time already in use is moved forward as the
    /// private AddEvent does.
    /// </summary>
    public void AddEvent(float time, DSSEventHandler handler, object param, bool after = false)
    {
        AddEvent(time, new DSSEvent(handler, param, after));
    }

    /// <summary>
    /// Removes only an event whose key equals time exactly; an event that AddEvent moved to time +
    /// 0.001 must be removed with that shifted key.
    /// </summary>
    public void RemoveEvent(float time)
    {
        if (eventList.ContainsKey(time))
        {
            eventList.Remove(time);
        }
    }

    /// <summary>
    /// Copies the events in ascending time order so callers can enumerate them without touching the
    /// sorted list.
    /// </summary>
    DSSEvent[] GetAllEvents()
    {
        return new List<DSSEvent>(eventList.Values).ToArray();
    }

    /// <summary>
    /// Inserts under a unique key: with events already at 2.0 and 2.001, a third at 2.0 recurses
    /// twice and lands near 2.002, one extra call per collision.
    /// </summary>
    void AddEvent(float time, DSSEvent dssEvent)
    {
        if (!eventList.ContainsKey(time))
        {
            eventList.Add(time, dssEvent);
        }
        else
        {
            AddEvent(time + 0.001f, dssEvent);
        }
    }

    /// <summary>
    /// Binary search over the sorted keys for a start index at or just before the first key &gt;=
    /// sec; checkEventRange then skips any keys below its range. Trace with keys [0.5, 1.0, 2.0]
    /// and sec 1.5: mid 1 has 1.0 &lt; 1.5 so left becomes 2, the loop ends, key 2.0 &gt; 1.5 steps
    /// left back to 1. The caller must ensure the list is not empty.
    /// </summary>
    int beforeEvent(float sec)
    {
        int mid;
        int left = 0, right = eventList.Count - 1;
        while (left < right)
        {
            mid = (left + right) / 2;
            if (eventList.Keys[mid] < sec)
            {
                left = mid + 1;
            }
            else
            {
                right = mid - 1;
            }
        }
        // The search can stop on a key past sec; stepping back one keeps an earlier key at or
        // below sec from being passed over.
        if (left > 0 && eventList.Keys[left] > sec)
        {
            left--;
        }
        return left;
    }

    /// <summary>
    /// Fires each event whose key lies in [secFrom, secTo) and whose afterUpdate matches; the range
    /// is half-open, so with prevTime 0.9 and time 1.0 an event at 1.0 waits for the next call,
    /// where it is the lower bound. Handlers run inside the scan, and a handler calling SetTime
    /// changes time but not the secTo of this scan.
    /// </summary>
    void checkEventRange(float secFrom, float secTo, bool afterUpdate = false)
    {
        // beforeEvent and the loop index Keys directly, so an empty list must return here.
        if (eventList.Count == 0)
        {
            return;
        }
        int pos = beforeEvent(secFrom);
        // Keys are ascending, so the scan stops at the first key at or past the end of the range.
        while (eventList.Keys[pos] < secTo)
        {
            // beforeEvent may start one key early; keys below secFrom belong to an earlier frame's
            // range and are not fired again.
            if (eventList.Keys[pos] >= secFrom)
            {
                DSSEvent dssEvent = eventList[eventList.Keys[pos]];
                if (dssEvent.afterUpdate == afterUpdate)
                {
                    dssEvent.handler(this, dssEvent.param);
                }
            }
            // Stops after the last key when every remaining key is below secTo.
            if (++pos >= eventList.Count)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Decodes UTF-8 from start up to the first zero byte; without a zero it logs the text and
    /// decodes to the end of the array.
    /// </summary>
    static string byte2string(byte[] top, int start)
    {
        int pos = Array.IndexOf(top, (byte)0, start);
        if (pos < 0)
        {
            Debug.LogError("terminator not found '" + Encoding.UTF8.GetString(top, start, top.Length - start) + "'");
            return Encoding.UTF8.GetString(top, start, top.Length - start);
        }
        else
        {
            return Encoding.UTF8.GetString(top, start, pos - start);
        }
    }

    /// <summary>
    /// Strings are a one-byte length (0 to 255) followed by that many bytes including the
    /// terminator; the reader always moves by len bytes, keeping later fields aligned even when the
    /// text ends at an earlier zero.
    /// </summary>
    static public string read_string(BinaryReader reader)
    {
        int len = (int)reader.ReadByte();
        byte[] buffer = reader.ReadBytes(len);
        return byte2string(buffer, 0);
    }

    /// <summary>
    /// Reads one 24-byte cell record: six int16 fields, a uint16 flag, two discarded bytes, then
    /// two float pivots; GetAnimationList also calls this just to skip cells.
    /// </summary>
    public static DSS_CELL readCell(BinaryReader reader)
    {
        DSS_CELL cell = new DSS_CELL();

        cell.texId = reader.ReadInt16();
        cell.cellNo = reader.ReadInt16();
        cell.x = reader.ReadInt16();
        cell.y = reader.ReadInt16();
        cell.w = reader.ReadInt16();
        cell.h = reader.ReadInt16();
        cell.flag = reader.ReadUInt16();
        // These two bytes between the flag and the pivots are consumed and not stored.
        reader.ReadInt16();

        cell.pivotx = reader.ReadSingle();
        cell.pivoty = reader.ReadSingle();
        return cell;
    }

    /// <summary>
    /// Reads the fixed 68-byte part record in stream order: two float times, four int16 ids, the
    /// uint32 HAVE_* flag, four bytes of flip/hide/blend, four int16 texture-rect values, then nine
    /// floats; the part name string follows and is read by initWithData.
    /// </summary>
    public static void readParts(BinaryReader reader, ref DSS_PARTS parts)
    {
        parts.firstTime = reader.ReadSingle();
        parts.lastTime = reader.ReadSingle();
        parts.type = (SSIO_PARTTYPE)reader.ReadInt16();
        parts.id = reader.ReadInt16();
        parts.parent = reader.ReadInt16();
        parts.texIdx = reader.ReadInt16();

        parts.flag = reader.ReadUInt32();
        parts.flipH = reader.ReadByte();
        parts.flipV = reader.ReadByte();
        parts.hide = reader.ReadByte();
        parts.blendType = (BLEND_TYPE)reader.ReadByte();

        parts.u = reader.ReadInt16();
        parts.v = reader.ReadInt16();
        parts.w = reader.ReadInt16();
        parts.h = reader.ReadInt16();

        parts.posX = reader.ReadSingle();
        parts.posY = reader.ReadSingle();
        parts.originX = reader.ReadSingle();
        parts.originY = reader.ReadSingle();
        parts.scaleX = reader.ReadSingle();
        parts.scaleY = reader.ReadSingle();
        parts.angle = reader.ReadSingle();
        parts.transparency = reader.ReadSingle();
        parts.priority = reader.ReadSingle();
    }

    /// <summary>
    /// Reads one attribute block: a use byte, a data-type byte, an int16 count and a float inherit
    /// rate, then count keyframes, each a 24-byte common head (time, curve type, reserved, four
    /// curve floats) followed by a payload that depends on the type. rev negates float and integer
    /// payloads only; initWithData calls this without rev.
    /// </summary>
    public static void makeKeyFrame(BinaryReader reader, ref SSATTRIBUTE attr, bool rev = false)
    {
        // Any nonzero byte marks the attribute as used; calcInherit gates most of its older-format
        // inheritance on this flag.
        attr.use = (reader.ReadByte() == 0) ? false : true;
        byte dat_type = reader.ReadByte();
        short dat_num = reader.ReadInt16();

        // This overwrites the default inherit rate of 1 that initWithData sets on TRAN, HIDE, FLPH
        // and FLPV before reading blocks.
        attr.inherit = reader.ReadSingle();

        // Keyframes are appended in file order and never sorted, so upperBound relies on the file
        // storing them in ascending time.
        for (int i = 0; i < dat_num; i++)
        {
            DSS_KEYFRAME keyframe = new DSS_KEYFRAME();

            keyframe.time = reader.ReadSingle();
            keyframe.curveType = (SSIO_CURVE)reader.ReadInt16();
            keyframe.reserved = reader.ReadInt16();
            keyframe.curveStartT = reader.ReadSingle();
            keyframe.curveStartV = reader.ReadSingle();
            keyframe.curveEndT = reader.ReadSingle();
            keyframe.curveEndV = reader.ReadSingle();

            // The payload size depends on dat_type; an unknown type logs an error and reads no
            // payload bytes for that keyframe.
            switch (dat_type)
            {
                case 0: // 実数型
                    if (rev)
                    {
                        keyframe.f = -reader.ReadSingle();
                    }
                    else
                    {
                        keyframe.f = reader.ReadSingle();
                    }
                    break;
                case 1: // 整数型
                    if (rev)
                    {
                        keyframe.i = -reader.ReadInt32();
                    }
                    else
                    {
                        keyframe.i = reader.ReadInt32();
                    }
                    break;
                case 2: // 色
                    // Color payload: two int16 (color type, blend type) and four packed RGBA
                    // uint32 values, one per quad corner, unpacked by i2c.
                    keyframe.col = new DSS_KEYCOLOR();
                    keyframe.col.colType = (SSIO_COLORTYPE)reader.ReadInt16();
                    keyframe.col.blendType = (BLEND_TYPE)reader.ReadInt16();
                    keyframe.col.color[0] = DSSParts.i2c(reader.ReadUInt32());
                    keyframe.col.color[1] = DSSParts.i2c(reader.ReadUInt32());
                    keyframe.col.color[2] = DSSParts.i2c(reader.ReadUInt32());
                    keyframe.col.color[3] = DSSParts.i2c(reader.ReadUInt32());
                    break;
                case 3: // 頂点
                    keyframe.vert = new DSS_VERTEXPOS();
                    keyframe.vert.x1 = reader.ReadSingle();
                    keyframe.vert.y1 = reader.ReadSingle();
                    keyframe.vert.x2 = reader.ReadSingle();
                    keyframe.vert.y2 = reader.ReadSingle();
                    keyframe.vert.x3 = reader.ReadSingle();
                    keyframe.vert.y3 = reader.ReadSingle();
                    keyframe.vert.x4 = reader.ReadSingle();
                    keyframe.vert.y4 = reader.ReadSingle();
                    break;
                case 4: // ユーザデータ
                    // User data payload: a uint16 flag, two discarded bytes, an int32 value and
                    // six int16 fields; the string follows only when flag bit 0x8 is set, and
                    // createSub clears that bit after a string has been parsed into events.
                    keyframe.udat = new DSS_USERDATA();
                    keyframe.udat.flag = reader.ReadUInt16();
                    reader.ReadInt16();
                    keyframe.udat.val = reader.ReadInt32();
                    keyframe.udat.posx = reader.ReadInt16();
                    keyframe.udat.posy = reader.ReadInt16();
                    keyframe.udat.rect0 = reader.ReadInt16();
                    keyframe.udat.rect1 = reader.ReadInt16();
                    keyframe.udat.rect2 = reader.ReadInt16();
                    keyframe.udat.rect3 = reader.ReadInt16();
                    if ((keyframe.udat.flag & 0x8) != 0)
                    {
                        keyframe.udat.str = read_string(reader);
                    }
                    break;
                case 5: // サウンドキーフレーム
                    // Sound payload is four int16 fields.
                    keyframe.sndf = new DSS_SOUNDKEY();
                    keyframe.sndf.noteOn = reader.ReadInt16();
                    keyframe.sndf.soundId = reader.ReadInt16();
                    keyframe.sndf.volume = reader.ReadInt16();
                    keyframe.sndf.loopNum = reader.ReadInt16();
                    break;
                default:
                    Debug.LogError("unknown keyframe type:" + dat_type);
                    break;
            }
            // The same keyframe object is added for every type; only the payload field matching
            // dat_type is filled.
            attr.keyframes.Add(keyframe);
        }
    }

    /// <summary>
    /// Handler for "cmd" events: forwards the text to CommandDelegate. Text built by parseScript
    /// ends with a space, e.g. "cmd shake 3" arrives as "shake 3 ".
    /// </summary>
    void cmdCmd(SpriteStudio ss, object param)
    {
        if (param is string)
        {
            string strparam = param as string;
            if (CommandDelegate != null)
            {
                CommandDelegate(ss, strparam);
            }
            else
            {
                Debug.LogWarning("cmd exists, but no delegate assined.'" + strparam + "'");
            }
        }
        else
        {
            Debug.LogError("unknown parameter type " + param);
        }
    }

    /// <summary>
    /// Delegate equality compares target and method, so a new delegate on this instance's cmdCmd
    /// matches the events that parseScript created; DeepCopy rebinds such handlers to the copy so
    /// the test also holds there.
    /// </summary>
    public List<string> GetCmdEvents()
    {
        List<string> result = new List<string>();
        foreach (DSSEvent dssEvent in GetAllEvents())
        {
            // Collects the text of each command event in time order.
            if (dssEvent.handler == new DSSEventHandler(cmdCmd))
            {
                result.Add(dssEvent.param as string);
            }
        }
        return result;
    }

    /// <summary>
    /// Handler for jumps: a string param is looked up in labels, a float param is used as the time.
    /// parseScript resolves labels while parsing and stores floats, and "start" stores 0f. Events
    /// that fire before the parts are evaluated let the new time take effect in the same frame.
    /// </summary>
    void cmdGoto(SpriteStudio ss, object param)
    {
        if (param is string)
        {
            string strparam = param as string;
            if (labels.ContainsKey(strparam))
            {
                ss.SetTime(labels[strparam]);
            }
            else
            {
                Debug.LogWarning("cmdGoto: " + strparam + " not found");
            }
        }
        else if (param is float)
        {
            // A float target is used as is; the param is boxed, so only a float passes the
            // is-test, not an int or double.
            ss.SetTime((float)param);
        }
        else
        {
            Debug.LogError("unknown parameter type " + param);
        }
    }

    /// <summary>
    /// Handler that sets speed from a float param; other param types are logged as errors.
    /// </summary>
    void cmdChangeSpeed(SpriteStudio ss, object param)
    {
        if (param is float)
        {
            ss.SetSpeed((float)param);
        }
        else
        {
            Debug.LogError("unknown parameter type " + param);
        }
    }

    /// <summary>
    /// Handler that plays the sound named by a string param through SoundManager.
    /// </summary>
    void cmdPlaySe(SpriteStudio ss, object param)
    {
        if (param is string)
        {
            string strparam = param as string;
            SoundManager.Play(strparam);
        }
        else
        {
            Debug.LogError("unknown parameter type " + param);
        }
    }

    /// <summary>
    /// Turns one user-data string into timed events at time: the text is split on spaces and tabs,
    /// and each token is handled as a label, goto, cmd, start, playse or in/loop/out marker.
    /// Returns true once any cmd, start or playse token, or a goto with a known label, has been
    /// seen; an empty or null string logs an error and returns false. Example: "goto top" with
    /// labels["top"] = 1.5 schedules cmdGoto with 1.5.
    /// </summary>
    public bool parseScript(float time, DSS_USERDATA udat)
    {
        if (string.IsNullOrEmpty(udat.str))
        {
            Debug.LogError("user data string empty");
            return false;
        }
        // Repeated separators produce no empty tokens, so "goto  top" with two spaces still yields
        // two tokens.
        string[] fragment = udat.str.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        int pos;
        int maxpos = fragment.Length;
        bool found = false;
        for (pos = 0; pos < maxpos; pos++)
        {
            // Label tokens need no event; createSub has already put them in labels before this
            // part's scripts are parsed.
            if (fragment[pos].StartsWith("@"))
            {
                // ラベル
            }
            else if (fragment[pos] == "goto") // goto LABEL
            {
                // goto needs a following token; createSub registers labels part by part, so a
                // label can be found only if its part was read no later than the part being
                // parsed.
                if (pos + 1 < maxpos)
                {
                    string label = fragment[++pos];
                    if (labels.ContainsKey(label))
                    {
                        AddEvent(time, new DSSEventHandler(cmdGoto), labels[label]);
                        found = true;
                    }
                    else
                    {
                        // On an unknown label, pos steps back so the loop's increment revisits
                        // that token as a command of its own.
                        pos--;
                        Debug.LogError("unknown label: " + label);
                    }
                }
                else
                {
                    Debug.LogError("goto with no label");
                    // パラメータ不足
                }
            }
            else if (fragment[pos] == "cmd") // cmd COMMAND PARAM [ARG]
            {
                // Everything after "cmd" up to the next "cmd" token becomes one parameter: "cmd a
                // 1 cmd b" schedules "a 1 " and "b " at the same time, the second moved to time +
                // 0.001 by AddEvent; found is set even when no text follows.
                if (pos < maxpos)
                {
                    string param = string.Empty;
                    ++pos;
                    for (; pos < maxpos; pos++)
                    {
                        if (fragment[pos] == "cmd")
                        {
                            // Steps back so the loop's increment lands on the next "cmd" token and
                            // starts a new command.
                            pos--;
                            break;
                        }
                        param += fragment[pos] + " ";
                    }
                    // Command events are scheduled afterUpdate, so the delegate sees the parts
                    // already evaluated at the new time.
                    AddEvent(time, new DSSEventHandler(cmdCmd), param, true);
                }
                found = true;
            }
            else if (fragment[pos] == "start")
            {
                // Schedules a jump to time 0 (a float param, handled directly by cmdGoto).
                AddEvent(time, new DSSEventHandler(cmdGoto), 0f);
                found = true;
            }
            else if (fragment[pos] == "playse")
            {
                // Takes the single next token as the sound name; found is set even when no name
                // follows.
                if (pos + 1 < maxpos)
                {
                    AddEvent(time, new DSSEventHandler(cmdPlaySe), fragment[++pos]);
                }
                found = true;
            }
            else if (fragment[pos] == "#in")
            {
                // handled by createSub
            }
            else if (fragment[pos] == "#loop")
            {
                // handled by createSub
            }
            else if (fragment[pos] == "#out")
            {
                // handled by createSub
            }
            else
            {
                // Unrecognized tokens are logged and skipped; parsing goes on with the next token.
                Debug.LogWarning("unknown token: " + fragment[pos]);
            }
        }
        // createSub uses a true result to clear the string bit on non-root parts' user data.
        return found;
    }

    /// <summary>
    /// One animated part: the static record in parts, one keyframe track per attribute, work
    /// holding the values evaluated at the current time, and top holding a parent's values at time
    /// 0, which calcInherit uses as the reference for inheritance rates. Its draw state is written
    /// into the outer component's shared arrays at drawIndex*4.
    /// </summary>
    class DSSParts
    {
        /// <summary>
        /// Bits of the private flag field, separate from the HAVE_* bits in parts.flag.
        /// </summary>
        public const uint FLAG_HFLIP = 0x00000001;
        public const uint FLAG_VFLIP = 0x00000002;
        public const uint FLAG_HIDE = 0x00000004;
        public const uint FLAG_VTRANS = 0x00000008;
        public const uint FLAG_IMGFLIP = 0x00000010;

        /// <summary>
        /// Owning component; applySSWork writes into its vertex, UV and color arrays and sets its
        /// dirty flag.
        /// </summary>
        SpriteStudio o_; // outer instance
        /// <summary>
        /// Nonzero after SetVisible(false); LateUpdate leaves such NORMAL parts out of the draw
        /// list, and applySSWork makes FLAG_HIDE follow this value.
        /// </summary>
        public int invisible = 0;
        /// <summary>
        /// Sort key used by LateUpdate when header flag bit 1 is set; updated from work.prio in
        /// applySSWork.
        /// </summary>
        public float priority = 0;
        /// <summary>
        /// Last transparency seen by applySSWork, kept only to detect a change and set dirty.
        /// </summary>
        public float tranOld = 0;
        public DSS_PARTS parts;
        /// <summary>
        /// work is evaluated each frame by setSSWork and calcInherit; top is filled at time 0 in
        /// createSub only for parts that have children.
        /// </summary>
        public SSWork top, work;
        /// <summary>
        /// One track per attribute; the constructor gives each an empty list so Count checks work
        /// for attributes missing from the file.
        /// </summary>
        SSATTRIBUTE
            CELL, POSX, POSY, SCAX, SCAY,
            TRAN, PRIO, FLPH, FLPV, HIDE, PCOL,
            VERT, IMGX, IMGY, IMGW, IMGH,
            ORFX, ORFY, SNDF;
        public SSATTRIBUTE ANGL, UDAT;
        /// <summary>
        /// Pivot of the current cell, set when a CELL keyframe switches cells and added to the
        /// origin when applySSWork computes cx and cy.
        /// </summary>
        float cell_pivotX = 0;
        float cell_pivotY = 0;
        /// <summary>
        /// Pixel rectangle of the part's image in its texture; applySSWork adds the IMG offsets to
        /// these each frame to get UVs and size.
        /// </summary>
        public short u_orig, v_orig, w_orig, h_orig;
        /// <summary>
        /// Starts at -1 so the first valid CELL keyframe always loads its cell.
        /// </summary>
        int old_cellNo = -1;
        /// <summary>
        /// Position after ppScale; applySSWork sets z to 0 before building vertices.
        /// </summary>
        public float x, y, z;
        public float width, height;
        /// <summary>
        /// Pivot in pixels from the quad's corner, recomputed in applySSWork as width or height
        /// times the summed pivot factors.
        /// </summary>
        public float cx, cy; // 中心座標
        public Texture2D tex, mask;
        public int texWidth, texHeight;
        /// <summary>
        /// Normalized texture coordinates, pixel values divided by texWidth or texHeight; e.g. u =
        /// 64 / 256 = 0.25.
        /// </summary>
        public float u, v, w, h;
        uint flag;
        public BLEND_TYPE blendType;
        public BLEND_TYPE vcBlendType;
        /// <summary>
        /// Zooms already include ppScale; rot is in radians as stored in the angle track.
        /// </summary>
        float zoom_h, zoom_v;
        float rot;
        /// <summary>
        /// Eight corner offsets stored by setVtrans; applySSWork adds the offsets from work.vert
        /// rather than this array.
        /// </summary>
        float[] vtrans;

        /// <summary>
        /// What the part's material was last built for; LateUpdate compares these with the current
        /// texture, blends and edge flag to decide whether to rebuild it.
        /// </summary>
        public BLEND_TYPE old_blendType;
        public BLEND_TYPE old_vcBlendType;
        public Texture2D old_tex;
        public Material old_mat;
        public bool old_showEdge;
        /// <summary>
        /// Whether the part was in the draw list last frame; a change either way sets dirty so the
        /// mesh is rebuilt.
        /// </summary>
        public bool drawn;

        public string name;
        DSSParts parent = null;
        /// <summary>
        /// Filled by addChild; used for the child count that createSub checks.
        /// </summary>
        List<DSSParts> children = null;

        /// <summary>
        /// Position among NORMAL parts, assigned consecutively by initWithData; other part types
        /// keep 0 and never write vertices.
        /// </summary>
        public int drawIndex; // index of draw data. 0..numDrawParts

        /// <summary>
        /// Every attribute list is allocated here so evaluation can test keyframes.Count without
        /// null checks.
        /// </summary>
        public DSSParts(SpriteStudio outer)
        {
            o_ = outer;
            CELL = new SSATTRIBUTE();
            CELL.keyframes = new List<DSS_KEYFRAME>();
            POSX = new SSATTRIBUTE();
            POSX.keyframes = new List<DSS_KEYFRAME>();
            POSY = new SSATTRIBUTE();
            POSY.keyframes = new List<DSS_KEYFRAME>();
            ANGL = new SSATTRIBUTE();
            ANGL.keyframes = new List<DSS_KEYFRAME>();
            SCAX = new SSATTRIBUTE();
            SCAX.keyframes = new List<DSS_KEYFRAME>();
            SCAY = new SSATTRIBUTE();
            SCAY.keyframes = new List<DSS_KEYFRAME>();
            TRAN = new SSATTRIBUTE();
            TRAN.keyframes = new List<DSS_KEYFRAME>();
            PRIO = new SSATTRIBUTE();
            PRIO.keyframes = new List<DSS_KEYFRAME>();
            FLPH = new SSATTRIBUTE();
            FLPH.keyframes = new List<DSS_KEYFRAME>();
            FLPV = new SSATTRIBUTE();
            FLPV.keyframes = new List<DSS_KEYFRAME>();
            HIDE = new SSATTRIBUTE();
            HIDE.keyframes = new List<DSS_KEYFRAME>();
            PCOL = new SSATTRIBUTE();
            PCOL.keyframes = new List<DSS_KEYFRAME>();
            VERT = new SSATTRIBUTE();
            VERT.keyframes = new List<DSS_KEYFRAME>();
            UDAT = new SSATTRIBUTE();
            UDAT.keyframes = new List<DSS_KEYFRAME>();
            IMGX = new SSATTRIBUTE();
            IMGX.keyframes = new List<DSS_KEYFRAME>();
            IMGY = new SSATTRIBUTE();
            IMGY.keyframes = new List<DSS_KEYFRAME>();
            IMGW = new SSATTRIBUTE();
            IMGW.keyframes = new List<DSS_KEYFRAME>();
            IMGH = new SSATTRIBUTE();
            IMGH.keyframes = new List<DSS_KEYFRAME>();
            ORFX = new SSATTRIBUTE();
            ORFX.keyframes = new List<DSS_KEYFRAME>();
            ORFY = new SSATTRIBUTE();
            ORFY.keyframes = new List<DSS_KEYFRAME>();
            SNDF = new SSATTRIBUTE();
            SNDF.keyframes = new List<DSS_KEYFRAME>();

            // Holds eight floats: x and y for four corners.
            vtrans = new float[8];
            children = new List<DSSParts>();
        }

        /// <summary>
        /// Unpacks a color with red in the highest byte: 0x11223344 gives r 0x11, g 0x22, b 0x33, a
        /// 0x44.
        /// </summary>
        public static Color32 i2c(uint col)
        {
            return new Color32((byte)(col >> 24), (byte)(col >> 16), (byte)(col >> 8), (byte)(col));
        }

        /// <summary>
        /// Builds a copy bound to another outer component: the static record, keyframe lists,
        /// work/top and the draw state are copied, but parent and child links are not;
        /// SpriteStudio.DeepCopy relinks them afterwards with addChild.
        /// </summary>
        public DSSParts DeepCopy(SpriteStudio outer)
        {
            DSSParts result = new DSSParts(outer);
            result.parts = parts;
            result.name = string.Copy(name);

            CopyKeyFrame(result.CELL, CELL);
            CopyKeyFrame(result.POSX, POSX);
            CopyKeyFrame(result.POSY, POSY);
            CopyKeyFrame(result.ANGL, ANGL);
            CopyKeyFrame(result.SCAX, SCAX);
            CopyKeyFrame(result.SCAY, SCAY);
            CopyKeyFrame(result.TRAN, TRAN);
            CopyKeyFrame(result.PRIO, PRIO);
            CopyKeyFrame(result.FLPH, FLPH);
            CopyKeyFrame(result.FLPV, FLPV);
            CopyKeyFrame(result.HIDE, HIDE);
            CopyKeyFrame(result.PCOL, PCOL);
            CopyKeyFrame(result.VERT, VERT);
            CopyKeyFrame(result.UDAT, UDAT);
            CopyKeyFrame(result.IMGX, IMGX);
            CopyKeyFrame(result.IMGY, IMGY);
            CopyKeyFrame(result.IMGW, IMGW);
            CopyKeyFrame(result.IMGH, IMGH);
            CopyKeyFrame(result.ORFX, ORFX);
            CopyKeyFrame(result.ORFY, ORFY);
            CopyKeyFrame(result.SNDF, SNDF);

            // SSWork.DeepCopy allocates new color and vertex arrays, so the copy's evaluated
            // values do not share storage with this part.
            result.work = this.work.DeepCopy();
            result.top = this.top.DeepCopy();
            result.vcBlendType = vcBlendType;
            result.x = this.x;
            result.y = this.y;
            result.z = this.z;
            result.width = this.width;
            result.height = this.height;
            result.drawIndex = this.drawIndex;

            result.tex = tex;
            result.mask = mask;
            result.texWidth = texWidth;
            result.texHeight = texHeight;
            result.u = u;
            result.v = v;
            result.w = w;
            result.h = h;
            result.cx = cx;
            result.cy = cy;
            result.rot = rot;
            result.zoom_h = zoom_h;
            result.zoom_v = zoom_v;
            result.flag = flag;
            result.invisible = invisible;
            result.u_orig = u_orig;
            result.v_orig = v_orig;
            result.w_orig = w_orig;
            result.h_orig = h_orig;
            result.priority = priority;
            result.cell_pivotX = cell_pivotX;
            result.cell_pivotY = cell_pivotY;

            return result;
        }

        /// <summary>
        /// Appends entries rather than replacing, so dst must start empty, as it does on a fresh
        /// DSSParts.
        /// </summary>
        void CopyKeyFrame(SSATTRIBUTE dst, SSATTRIBUTE src)
        {
            dst.use = src.use;
            dst.inherit = src.inherit;
            foreach (DSS_KEYFRAME k in src.keyframes)
            {
                dst.keyframes.Add(k);
            }
        }

        /// <summary>
        /// Reads the part record, its name and the keyframe blocks flagged in parts.flag, then sets
        /// the initial position, size, texture and flags. numNormalParts is advanced only for
        /// NORMAL parts, which gives them consecutive drawIndex values 0, 1, 2 and so on. Returns
        /// true in every path.
        /// </summary>
        public bool initWithData(BinaryReader reader, List<TexInfo> texture, ref int numNormalParts)
        {
            SpriteStudio.readParts(reader, ref parts);
            name = read_string(reader);
            // These four tracks default to full inheritance; makeKeyFrame replaces the rate when
            // the block exists in the file.
            TRAN.inherit = 1;
            HIDE.inherit = 1;
            FLPH.inherit = 1;
            FLPV.inherit = 1;
            // The order of these checks must match the order the blocks were written in, because
            // each block is read straight from the stream.
            if ((parts.flag & SpriteStudio.HAVE_CELL) != 0)
            {
                SpriteStudio.makeKeyFrame(reader, ref CELL);
            }
            if ((parts.flag & SpriteStudio.HAVE_POSX) != 0)
            {
                SpriteStudio.makeKeyFrame(reader, ref POSX);
            }
            if ((parts.flag & SpriteStudio.HAVE_POSY) != 0)
            {
                SpriteStudio.makeKeyFrame(reader, ref POSY);
            }
            if ((parts.flag & SpriteStudio.HAVE_ANGL) != 0)
            {
                SpriteStudio.makeKeyFrame(reader, ref ANGL);
            }
            if ((parts.flag & SpriteStudio.HAVE_SCAX) != 0)
            {
                SpriteStudio.makeKeyFrame(reader, ref SCAX);
            }
            if ((parts.flag & SpriteStudio.HAVE_SCAY) != 0)
            {
                SpriteStudio.makeKeyFrame(reader, ref SCAY);
            }
            if ((parts.flag & SpriteStudio.HAVE_TRAN) != 0)
            {
                SpriteStudio.makeKeyFrame(reader, ref TRAN);
            }
            if ((parts.flag & SpriteStudio.HAVE_PRIO) != 0)
            {
                SpriteStudio.makeKeyFrame(reader, ref PRIO);
            }
            if ((parts.flag & SpriteStudio.HAVE_FLPH) != 0)
            {
                SpriteStudio.makeKeyFrame(reader, ref FLPH);
            }
            if ((parts.flag & SpriteStudio.HAVE_FLPV) != 0)
            {
                SpriteStudio.makeKeyFrame(reader, ref FLPV);
            }
            if ((parts.flag & SpriteStudio.HAVE_HIDE) != 0)
            {
                SpriteStudio.makeKeyFrame(reader, ref HIDE);
            }
            if ((parts.flag & SpriteStudio.HAVE_PCOL) != 0)
            {
                SpriteStudio.makeKeyFrame(reader, ref PCOL);
            }
            if ((parts.flag & SpriteStudio.HAVE_VERT) != 0)
            {
                SpriteStudio.makeKeyFrame(reader, ref VERT);
            }
            if ((parts.flag & SpriteStudio.HAVE_UDAT) != 0)
            {
                SpriteStudio.makeKeyFrame(reader, ref UDAT);
            }
            if ((parts.flag & SpriteStudio.HAVE_IMGX) != 0)
            {
                SpriteStudio.makeKeyFrame(reader, ref IMGX);
            }
            if ((parts.flag & SpriteStudio.HAVE_IMGY) != 0)
            {
                SpriteStudio.makeKeyFrame(reader, ref IMGY);
            }
            if ((parts.flag & SpriteStudio.HAVE_IMGW) != 0)
            {
                SpriteStudio.makeKeyFrame(reader, ref IMGW);
            }
            if ((parts.flag & SpriteStudio.HAVE_IMGH) != 0)
            {
                SpriteStudio.makeKeyFrame(reader, ref IMGH);
            }
            if ((parts.flag & SpriteStudio.HAVE_ORFX) != 0)
            {
                SpriteStudio.makeKeyFrame(reader, ref ORFX);
            }
            if ((parts.flag & SpriteStudio.HAVE_ORFY) != 0)
            {
                SpriteStudio.makeKeyFrame(reader, ref ORFY);
            }
            if ((parts.flag & SpriteStudio.HAVE_SNDF) != 0)
            {
                SpriteStudio.makeKeyFrame(reader, ref SNDF);
            }
            // Fresh work and top objects start with zeros and white vertex colors; the vertex
            // color blend starts as MIX.
            work = new SSWork();
            top = new SSWork();
            vcBlendType = work.vcblend = BLEND_TYPE.MIX;
            x = parts.posX;
            y = parts.posY;
            width = parts.w;
            height = parts.h;
            // Only NORMAL parts own a texture and a vertex slot; NULL and HITTEST parts keep
            // drawIndex 0 and no texture.
            if (parts.type == SSIO_PARTTYPE.NORMAL)
            {
                drawIndex = numNormalParts++;
                // texIdx indexes the texture list read earlier; a stored width or height of 0
                // falls back to the loaded texture's own size.
                TexInfo t = texture[parts.texIdx];
                tex = t.tex;
                mask = t.mask;
                texWidth = t.width != 0 ? t.width : tex.width;
                texHeight = t.height != 0 ? t.height : tex.height;
                // Normalizes the pixel rectangle: u 64 and texWidth 256 give 0.25.
                u = (float)parts.u / (float)texWidth;
                v = (float)parts.v / (float)texHeight;
                w = (float)parts.w / (float)texWidth;
                h = (float)parts.h / (float)texHeight;
            }
            cx = parts.originX;
            cy = parts.originY;
            setRot(parts.angle);
            setScale(parts.scaleX, parts.scaleY);
            setHFlip(parts.flipH);
            setVFlip(parts.flipV);
            setHide(parts.hide);
            invisible = 0;
            // A vertex track turns on FLAG_VTRANS so applySSWork adds the corner offsets to the
            // quad.
            if ((parts.flag & SpriteStudio.HAVE_VERT) != 0)
            {
                flag |= 0x00000008; // 頂点変形
            }
            // The file's IMAGE_FLIP bit decides whether flips only swap UVs (FLAG_IMGFLIP) or also
            // mirror the quad.
            setIMGFLIP((parts.flag & SpriteStudio.IMAGE_FLIP) != 0);
            u_orig = parts.u;
            v_orig = parts.v;
            w_orig = parts.w;
            h_orig = parts.h;
            priority = parts.priority;
            cell_pivotX = 0.0f;
            cell_pivotY = 0.0f;
            return true;
        }

        /// <summary>
        /// Returns the index of the first keyframe later than sec, or the last index when none is.
        /// It starts from the attribute's cached currentFrame and walks forward or backward, so
        /// steady playback takes about one step per call. With times [0, 1, 2] and current 0, sec
        /// 1.5 returns 2; sec 3 returns 2; then with current 2, sec 0.5 walks back to return 1. The
        /// list must not be empty.
        /// </summary>
        static int upperBound(List<DSS_KEYFRAME> keyframes, float sec, ref int current)
        {
            int pos = current;
            if (keyframes[pos].time <= sec)
            {
                while (++pos < keyframes.Count)
                {
                    if (keyframes[pos].time > sec)
                    {
                        current = pos;
                        return current;
                    }
                }
                current = pos - 1;
                return current;
            }
            else
            {
                // Walks back to the last key at or before sec and returns the one after it; if
                // every key is later, pos ends at -1 and 0 is returned.
                while (--pos >= 0)
                {
                    if (keyframes[pos].time <= sec)
                    {
                        current = pos + 1;
                        return current;
                    }
                }
                current = pos + 1;
                return current;
            }
        }

        /// <summary>
        /// Step lookup for integer tracks: the value of the last key at or before sec, the last
        /// key's value once sec is past it, or def before the first key. With keys 0 at time 0 and
        /// 1 at time 1, sec 0.5 gives 0 and sec 1.5 gives 1.
        /// </summary>
        short selectData(ref SSATTRIBUTE attr, float sec, short def)
        {
            if (attr.keyframes.Count == 0)
            {
                return def;
            }

            int pos = upperBound(attr.keyframes, sec, ref attr.currentFrame);

            // upperBound returns the last index when no key is later, so a next.time below sec
            // means sec is past every key.
            DSS_KEYFRAME next = attr.keyframes[pos];
            if (next.time < sec)
            {
                return (short)next.i;
            }

            // At index 0 prev is the same key; its time being past sec means sec lies before the
            // first key.
            DSS_KEYFRAME prev = attr.keyframes[(pos > 0) ? pos - 1 : pos];
            if (prev.time > sec)
            {
                return def;
            }
            return (short)prev.i;
        }

        /// <summary>
        /// Same step lookup as selectData except that an empty track yields 0 instead of def;
        /// setSSWork calls it for HIDE with def 1, so times before the first HIDE key count as
        /// hidden.
        /// </summary>
        short selectDataH(ref SSATTRIBUTE attr, float sec, short def)
        {
            if (attr.keyframes.Count == 0)
            {
                return 0;
            }

            int pos = upperBound(attr.keyframes, sec, ref attr.currentFrame);

            DSS_KEYFRAME next = attr.keyframes[pos];
            if (next.time < sec)
            {
                return (short)next.i;
            }

            DSS_KEYFRAME prev = attr.keyframes[(pos > 0) ? pos - 1 : pos];
            if (prev.time > sec)
            {
                return def;
            }
            return (short)prev.i;
        }

        void checkUserData(ref SSATTRIBUTE attr, float sec, ref SSWork dst)
        {
            if (attr.keyframes.Count == 0)
            {
                return;
            }

            int pos = upperBound(attr.keyframes, sec, ref attr.currentFrame);
            if (pos > 0)
            {
                pos--;
            }
            DSS_KEYFRAME kf = attr.keyframes[pos];
            if (kf.time > sec)
            {
                // 見つからなかった
                return;
            }
            if (pos < attr.keyframes.Count)
            {
                // 見つかった
            }
        }

        /// <summary>
        /// Evaluates a float track at sec: past the last key it holds the last value, before the
        /// first key it holds the first value, otherwise it blends prev and next using prev's curve
        /// type. Linear example: keys (1.0, 10) and (2.0, 20) at sec 1.25 give t 0.25 and 12.5. The
        /// list must not be empty; setSSWork checks that before calling.
        /// </summary>
        float interpolate(ref SSATTRIBUTE attr, float sec, float def)
        {
            int pos = upperBound(attr.keyframes, sec, ref attr.currentFrame);

            DSS_KEYFRAME next = attr.keyframes[pos];
            if (next.time < sec)
            {
                return next.f;
            }

            // At index 0 prev is the same key as next, and a prev later than sec means sec is
            // before the first key.
            DSS_KEYFRAME prev = attr.keyframes[(pos > 0) ? pos - 1 : pos];
            if (prev.time > sec)
            {
                return prev.f;
            }
            float t;

            // Two keys at the same time would divide by zero, so t is 0 and the earlier value is
            // used.
            if (prev.time != next.time)
            {
                t = (sec - prev.time) / (next.time - prev.time);
            }
            else
            {
                t = 0;
            }
            float p0 = 0.0f, p1 = 1.0f;

            p0 = prev.f;
            p1 = next.f;

            // The curve type comes from the earlier key and governs the segment up to the next
            // key; NONE and unknown types hold the earlier value.
            switch (prev.curveType)
            {
                default:
                case SSIO_CURVE.NONE:
                    return p0;
                case SSIO_CURVE.LINEAR:
                    // linear
                    return p0 + (p1 - p0) * t;
                // Cubic Hermite with the tangents taken as the stored curve values minus the key
                // values; at t 0 it gives p0 and at t 1 gives p1.
                case SSIO_CURVE.HERMITE:
                    {
                        float t2 = t * t;
                        float t3 = t2 * t;
                        return (2 * t3 - 3 * t2 + 1) * p0 + (3 * t2 - 2 * t3) * p1
                            + (t3 - 2 * t2 + t) * (prev.curveStartV - p0) + (t3 - t2) * (prev.curveEndV - p1);
                    }
                // Cubic Bezier whose control points are stored relative to the keys: (prev.time +
                // curveStartT, p0 + curveStartV) and (next.time + curveEndT, p1 + curveEndV). The
                // curve's time coordinate is inverted numerically to find the parameter for sec,
                // then the value curve is evaluated at that parameter.
                case SSIO_CURVE.BEZIER:
                    {
                        float timeTo = sec;
                        float ctlTime;
                        float ctlTimeParam = 0.5f;
                        float ctlTimeOfs = 0.5f;
                        float onemt;
                        float onemt2;
                        float onemt3;
                        float t2;

                        // Eight bisection steps from 0.5, with the step halved before each use
                        // (0.25, 0.125, ...), place the parameter within about 1/512; this assumes
                        // the time coordinate rises along the curve.
                        for (int step = 8; step > 0; step--)
                        {
                            onemt = 1.0f - ctlTimeParam;
                            onemt2 = onemt * onemt;
                            onemt3 = onemt2 * onemt;
                            t2 = ctlTimeParam * ctlTimeParam;
                            ctlTime = onemt3 * prev.time + 3.0f * onemt2 * ctlTimeParam * (prev.curveStartT + prev.time) + 3.0f * onemt * t2 * (prev.curveEndT + next.time) + ctlTimeParam * t2 * next.time;
                            ctlTimeOfs *= 0.5f;
                            ctlTimeParam += ctlTime > timeTo ? -ctlTimeOfs : ctlTimeOfs;
                        }
                        // Evaluates the value cubic at the parameter found above.
                        t2 = ctlTimeParam * ctlTimeParam;
                        onemt = 1.0f - ctlTimeParam;
                        onemt2 = onemt * onemt;
                        onemt3 = onemt2 * onemt;
                        return onemt3 * p0 + 3.0f * onemt2 * ctlTimeParam * (prev.curveStartV + p0) + 3.0f * onemt * t2 * (prev.curveEndV + p1) + ctlTimeParam * t2 * p1;
                    }
            }
        }

        /// <summary>
        /// Same curve shapes as interpolate but with p0 0 and p1 1, so it returns a blend factor
        /// that interpolatePCOL and interpolateVERT use to mix colors and corner offsets along
        /// prev's curve; those callers only use it while sec lies between two keys.
        /// </summary>
        float interpolate2(ref SSATTRIBUTE attr, float sec)
        {
            int pos = upperBound(attr.keyframes, sec, ref attr.currentFrame);

            DSS_KEYFRAME next = attr.keyframes[pos];
            if (next.time < sec)
            {
                return next.f;
            }

            DSS_KEYFRAME prev = attr.keyframes[(pos > 0) ? pos - 1 : pos];
            if (prev.time > sec)
            {
                return prev.f;
            }
            float t;

            if (prev.time != next.time)
            {
                t = (sec - prev.time) / (next.time - prev.time);
            }
            else
            {
                t = 0;
            }
            // The 0 to 1 range makes LINEAR return t itself and HERMITE or BEZIER return the eased
            // factor.
            float p0 = 0.0f, p1 = 1.0f;

            switch (prev.curveType)
            {
                default:
                case SSIO_CURVE.NONE:
                    return p0;
                case SSIO_CURVE.LINEAR:
                    // linear
                    return p0 + (p1 - p0) * t;
                case SSIO_CURVE.HERMITE:
                    {
                        float t2 = t * t;
                        float t3 = t2 * t;
                        return (2 * t3 - 3 * t2 + 1) * p0 + (3 * t2 - 2 * t3) * p1
                            + (t3 - 2 * t2 + t) * (prev.curveStartV - p0) + (t3 - t2) * (prev.curveEndV - p1);
                    }
                case SSIO_CURVE.BEZIER:
                    {
                        float timeTo = sec;
                        float ctlTime;
                        float ctlTimeParam = 0.5f;
                        float ctlTimeOfs = 0.5f;
                        float onemt;
                        float onemt2;
                        float onemt3;
                        float t2;

                        for (int step = 8; step > 0; step--)
                        {
                            onemt = 1.0f - ctlTimeParam;
                            onemt2 = onemt * onemt;
                            onemt3 = onemt2 * onemt;
                            t2 = ctlTimeParam * ctlTimeParam;
                            ctlTime = onemt3 * prev.time + 3.0f * onemt2 * ctlTimeParam * (prev.curveStartT + prev.time) + 3.0f * onemt * t2 * (prev.curveEndT + next.time) + ctlTimeParam * t2 * next.time;
                            ctlTimeOfs *= 0.5f;
                            if (ctlTime > timeTo)
                            {
                                ctlTimeParam += -ctlTimeOfs;
                            }
                            else
                            {
                                ctlTimeParam += ctlTimeOfs;
                            }
                        }
                        t2 = ctlTimeParam * ctlTimeParam;
                        onemt = 1.0f - ctlTimeParam;
                        onemt2 = onemt * onemt;
                        onemt3 = onemt2 * onemt;
                        return onemt3 * p0 + 3.0f * onemt2 * ctlTimeParam * (prev.curveStartV + p0) + 3.0f * onemt * t2 * (prev.curveEndV + p1) + ctlTimeParam * t2 * p1;
                    }
            }
        }

        /// <summary>
        /// Blends the four corner colors at rate and marks the mesh dirty; rate 0 copies col32a.
        /// </summary>
        void setColor(Color32[] dst, Color32[] col32a, Color32[] col32b, float rate)
        {
            dst[0] = Color32.Lerp(col32a[0], col32b[0], rate);
            dst[1] = Color32.Lerp(col32a[1], col32b[1], rate);
            dst[2] = Color32.Lerp(col32a[2], col32b[2], rate);
            dst[3] = Color32.Lerp(col32a[3], col32b[3], rate);
            o_.dirty = true;
        }

        /// <summary>
        /// Sets the four vertex colors and the vertex color blend from the color track. Between two
        /// keys both colors are blended; a key with no color counts as the other key's RGB at alpha
        /// 0, so the color fades in or out, and two uncolored keys give transparent black. Before
        /// the first key it holds the first key's color, after the last key the last key's color.
        /// </summary>
        void interpolatePCOL(ref SSATTRIBUTE attr, float sec, ref Color32[] dst, ref BLEND_TYPE blend)
        {
            if (attr.keyframes.Count > 0)
            {
                int pos = upperBound(attr.keyframes, sec, ref attr.currentFrame);

                DSS_KEYFRAME next = attr.keyframes[pos];
                // next.time at or after sec means sec does not lie past the last key.
                if (next.time >= sec)
                {
                    DSS_KEYFRAME prev = attr.keyframes[(pos > 0) ? pos - 1 : pos];
                    if (prev.time <= sec)
                    {
                        float t = interpolate2(ref attr, sec);
                        DSS_KEYCOLOR prevCol = prev.col;
                        DSS_KEYCOLOR nextCol = next.col;
                        // The blend type of the earlier key applies to the whole segment.
                        blend = prevCol.blendType;
                        if (prevCol.colType != SSIO_COLORTYPE.NONE)
                        {
                            if (nextCol.colType != SSIO_COLORTYPE.NONE)
                            {
                                // 指定有り -> 指定有り
                                setColor(dst, prevCol.color, nextCol.color, t);
                            }
                            else
                            {
                                // 指定有り -> 指定無し
                                Color32[] pcol = prevCol.color;
                                // Colored to uncolored: fades to the same RGB with alpha 0.
                                Color32[] tran = new Color32[4] {
                                new Color32(pcol[0].r, pcol[0].g, pcol[0].b, 0),
                                new Color32(pcol[1].r, pcol[1].g, pcol[1].b, 0),
                                new Color32(pcol[2].r, pcol[2].g, pcol[2].b, 0),
                                new Color32(pcol[3].r, pcol[3].g, pcol[3].b, 0),
                            };
                                setColor(dst, prevCol.color, tran, t);
                            }
                        }
                        else
                        {
                            if (nextCol.colType != SSIO_COLORTYPE.NONE)
                            {
                                // 指定無し -> 指定有り
                                Color32[] pcol = nextCol.color;
                                // Uncolored to colored: fades in from the next key's RGB at alpha
                                // 0.
                                Color32[] tran = new Color32[4] {
                                new Color32(pcol[0].r, pcol[0].g, pcol[0].b, 0),
                                new Color32(pcol[1].r, pcol[1].g, pcol[1].b, 0),
                                new Color32(pcol[2].r, pcol[2].g, pcol[2].b, 0),
                                new Color32(pcol[3].r, pcol[3].g, pcol[3].b, 0),
                            };
                                setColor(dst, tran, nextCol.color, t);
                            }
                            else
                            {
                                // 指定無し -> 指定無し
                                dst[0] = new Color32(0, 0, 0, 0);
                                dst[1] = new Color32(0, 0, 0, 0);
                                dst[2] = new Color32(0, 0, 0, 0);
                                dst[3] = new Color32(0, 0, 0, 0);
                            }
                        }
                    }
                    else
                    {
                        // 遷移なし
                        DSS_KEYCOLOR prevCol = prev.col;
                        // sec is before the first key: the first key's color is held without
                        // blending.
                        setColor(dst, prevCol.color, prevCol.color, 0);
                        blend = prevCol.blendType;
                    }
                }
                else
                {
                    // フレーム外
                    DSS_KEYCOLOR nextCol = next.col;
                    // sec is past the last key: the last key's color and blend are held.
                    setColor(dst, nextCol.color, nextCol.color, 0);
                    blend = nextCol.blendType;
                }
            }
        }

        /// <summary>
        /// Blends the four corner offsets linearly by the factor from interpolate2, storing x1, y1,
        /// x2, y2, x3, y3, x4, y4 in order; outside the key span all eight offsets become 0 rather
        /// than holding a key.
        /// </summary>
        void interpolateVERT(ref SSATTRIBUTE attr, float sec, ref float[] dst)
        {
            if (attr.keyframes.Count > 0)
            {
                int pos = upperBound(attr.keyframes, sec, ref attr.currentFrame);

                DSS_KEYFRAME next = attr.keyframes[pos];
                if (next.time >= sec)
                {
                    DSS_KEYFRAME prev = attr.keyframes[(pos > 0) ? pos - 1 : pos];
                    if (prev.time <= sec)
                    {
                        float t = interpolate2(ref attr, sec);
                        DSS_VERTEXPOS prevVert = prev.vert;
                        DSS_VERTEXPOS nextVert = next.vert;

                        // With x1 0 and 10 at the two keys and a factor of 0.5, the offset is 5.
                        dst[0] = (prevVert.x1 + (nextVert.x1 - prevVert.x1) * t);
                        dst[1] = (prevVert.y1 + (nextVert.y1 - prevVert.y1) * t);

                        dst[2] = (prevVert.x2 + (nextVert.x2 - prevVert.x2) * t);
                        dst[3] = (prevVert.y2 + (nextVert.y2 - prevVert.y2) * t);

                        dst[4] = (prevVert.x3 + (nextVert.x3 - prevVert.x3) * t);
                        dst[5] = (prevVert.y3 + (nextVert.y3 - prevVert.y3) * t);

                        dst[6] = (prevVert.x4 + (nextVert.x4 - prevVert.x4) * t);
                        dst[7] = (prevVert.y4 + (nextVert.y4 - prevVert.y4) * t);
                        return;
                    }
                }
            }
            // Before the first or after the last vertex key, and for an empty track, the quad is
            // left undeformed.
            for (int index = 0; index < 8; index++)
            {
                dst[index] = 0;
            }
        }

        /// <summary>
        /// Evaluates every track at sec into dst; an empty track falls back to the static value
        /// from the part record, while empty IMG and ORF tracks leave dst's existing value. It also
        /// switches texture and pixel rectangle when the CELL track selects a different cell.
        /// </summary>
        public void setSSWork(ref SSWork dst, float sec)
        {
            if (POSX.keyframes.Count != 0)
            {
                dst.posx = interpolate(ref POSX, sec, parts.posX);
            }
            else
            {
                dst.posx = parts.posX;
            }
            if (POSY.keyframes.Count != 0)
            {
                dst.posy = interpolate(ref POSY, sec, parts.posY);
            }
            else
            {
                dst.posy = parts.posY;
            }
            if (ANGL.keyframes.Count != 0)
            {
                dst.angl = interpolate(ref ANGL, sec, parts.angle);
            }
            else
            {
                dst.angl = parts.angle;
            }
            if (SCAX.keyframes.Count != 0)
            {
                dst.scax = interpolate(ref SCAX, sec, parts.scaleX);
            }
            else
            {
                dst.scax = parts.scaleX;
            }
            if (SCAY.keyframes.Count != 0)
            {
                dst.scay = interpolate(ref SCAY, sec, parts.scaleY);
            }
            else
            {
                dst.scay = parts.scaleY;
            }
            if (TRAN.keyframes.Count != 0)
            {
                dst.tran = interpolate(ref TRAN, sec, parts.transparency);
            }
            else
            {
                dst.tran = parts.transparency;
            }
            if (PRIO.keyframes.Count != 0)
            {
                dst.prio = interpolate(ref PRIO, sec, parts.priority);
            }
            else
            {
                dst.prio = parts.priority;
            }
            if (FLPH.keyframes.Count != 0)
            {
                dst.flph = selectData(ref FLPH, sec, parts.flipH);
            }
            else
            {
                dst.flph = parts.flipH;
            }
            if (FLPV.keyframes.Count != 0)
            {
                dst.flpv = selectData(ref FLPV, sec, parts.flipV);
            }
            else
            {
                dst.flpv = parts.flipV;
            }
            if (HIDE.keyframes.Count != 0)
            {
                dst.hide = selectDataH(ref HIDE, sec, 1);
            }
            else
            {
                dst.hide = 1;
            }
            // While COLOR_OVERRIDE is set, keyframed colors are not evaluated, so colors set by
            // OverrideColor stay.
            if ((parts.flag & COLOR_OVERRIDE) == 0)
            {
                if (PCOL.keyframes.Count > 0)
                {
                    interpolatePCOL(ref PCOL, sec, ref dst.pcol, ref dst.vcblend);
                }
            }
            if (VERT.keyframes.Count > 0)
            {
                interpolateVERT(ref VERT, sec, ref dst.vert);
            }
            // The material blend type comes from the static record, not from a track.
            dst.blend = parts.blendType;
            if (CELL.keyframes.Count > 0)
            {
                // def -1 means no cell before the first CELL key; a cell is loaded only when the
                // number differs from the last one, and the UVs are recomputed from u_orig later
                // in applySSWork.
                int cellNo = selectData(ref CELL, sec, -1);
                if (cellNo >= 0 && cellNo != old_cellNo)
                {
                    o_.dirty = true;
                    old_cellNo = cellNo;
                    PRIROVEL.DSS.DSS_CELL cell = o_.GetCell(cellNo);
                    TexInfo ti = o_.GetTexInfo(cell.texId);
                    tex = ti.tex;
                    mask = ti.mask;
                    parts.u = u_orig = cell.x;
                    parts.v = v_orig = cell.y;
                    parts.w = w_orig = cell.w;
                    parts.h = h_orig = cell.h;
                    texWidth = ti.width != 0 ? ti.width : tex.width;
                    texHeight = ti.height != 0 ? ti.height : tex.height;
                    cell_pivotX = cell.pivotx;
                    cell_pivotY = cell.pivoty;
                }
            }
            // With no IMGX keys, dst.imgx keeps whatever was stored, which lets SetUVOffset's
            // value persist.
            if (IMGX.keyframes.Count != 0)
            {
                dst.imgx = interpolate(ref IMGX, sec, dst.imgx);
            }
            if (IMGY.keyframes.Count != 0)
            {
                dst.imgy = interpolate(ref IMGY, sec, dst.imgy);
            }
            if (IMGW.keyframes.Count != 0)
            {
                dst.imgw = interpolate(ref IMGW, sec, dst.imgw);
            }
            if (IMGH.keyframes.Count != 0)
            {
                dst.imgh = interpolate(ref IMGH, sec, dst.imgh);
            }
            if (ORFX.keyframes.Count != 0)
            {
                dst.orfx = interpolate(ref ORFX, sec, dst.orfx);
            }
            if (ORFY.keyframes.Count != 0)
            {
                dst.orfy = interpolate(ref ORFY, sec, dst.orfy);
            }
        }

        /// <summary>
        /// Copies the evaluated work into the part's fields, setting dirty whenever one changes,
        /// and when withTex is true writes the quad's vertices, UVs, colors and alpha into the
        /// outer arrays. Returns true when withTex is true, including the hidden case, which stops
        /// after updating UVs and size; returns false otherwise.
        /// </summary>
        public bool applySSWork(SSWork work, float transparency_, bool withTex)
        {
            // 座標
            float _x = work.posx * o_.ppScale;
            // Positions scale by ppScale; e.g. posx 100 at ppScale 0.5 gives x 50.
            float _y = work.posy * o_.ppScale;
            // Pseudo-perspective shift: ppXscale 0.8 with a reference x of 100 and ppXofs 0 moves
            // x by 100 * 0.2 = 20 toward the left.
            if (o_.ppXscale != 1.0f)
            {
                _x -= (o_.refObject.transform.localPosition.x + o_.ppXofs) * (1.0f - o_.ppXscale);
            }
            // Every field below is compared before being stored so an unchanged frame does not set
            // dirty and LateUpdate can skip the rebuild.
            if (x != _x || y != _y)
            {
                o_.dirty = true;
            }
            x = _x;
            y = _y;

            // 回転
            if (rot != work.angl)
            {
                // Angles are kept in radians and rotate the quad when vertices are built.
                rot = work.angl;
                o_.dirty = true;
            }
            // ズーム
            float zoom = work.scax * o_.ppScale;
            // Zoom also includes ppScale so the whole part scales with the pseudo-perspective
            // factor.
            if (zoom_h != zoom)
            {
                zoom_h = zoom;
                o_.dirty = true;
            }
            zoom = work.scay * o_.ppScale;
            if (zoom_v != zoom)
            {
                zoom_v = zoom;
                o_.dirty = true;
            }

            // alpha
            if (tranOld != work.tran)
            {
                // Only change detection; the alpha itself is written from work.tran further down.
                tranOld = work.tran;
                o_.dirty = true;
            }

            // プライオリティ
            if (priority != work.prio)
            {
                // A priority change marks dirty so a sorted draw order is rebuilt.
                priority = work.prio;
                o_.dirty = true;
            }

            // フリップ
            if (work.flph != 0)
            {
                // Flip and hide bits are set or cleared only when they differ from the current
                // state, marking dirty on a change.
                if ((flag & FLAG_HFLIP) == 0)
                {
                    flag |= FLAG_HFLIP;
                    o_.dirty = true;
                }
            }
            else
            {
                if ((flag & FLAG_HFLIP) != 0)
                {
                    flag &= ~FLAG_HFLIP;
                    o_.dirty = true;
                }
            }
            // The vertical flip follows work.flpv in the same way.
            if (work.flpv != 0)
            {
                if ((flag & FLAG_VFLIP) == 0)
                {
                    flag |= FLAG_VFLIP;
                    o_.dirty = true;
                }
            }
            else
            {
                if ((flag & FLAG_VFLIP) != 0)
                {
                    flag &= ~FLAG_VFLIP;
                    o_.dirty = true;
                }
            }
            // Sets FLAG_HIDE from work.hide; the invisible block below sets the bit again from
            // invisible alone, so the bit ends up following invisible.
            if (work.hide != 0)
            {
                if ((flag & FLAG_HIDE) == 0)
                {
                    flag |= FLAG_HIDE;
                    o_.dirty = true;
                }
            }
            else
            {
                if ((flag & FLAG_HIDE) != 0)
                {
                    flag &= ~FLAG_HIDE;
                    o_.dirty = true;
                }
            }
            // Leaving out NORMAL parts whose work.hide is set happens in LateUpdate, which keeps
            // them out of the draw list.
            if (invisible != 0)
            {
                if ((flag & FLAG_HIDE) == 0)
                {
                    flag |= FLAG_HIDE;
                    o_.dirty = true;
                }
            }
            else
            {
                if ((flag & FLAG_HIDE) != 0)
                {
                    flag &= ~FLAG_HIDE;
                    o_.dirty = true;
                }
            }
            // Blend changes also make LateUpdate rebuild the part's material.
            if (blendType != work.blend)
            {
                blendType = work.blend;
                o_.dirty = true;
            }
            if (vcBlendType != work.vcblend)
            {
                vcBlendType = work.vcblend;
                o_.dirty = true;
            }

            // Only NORMAL parts in the draw list reach this branch; LateUpdate and createSub call
            // with false for other part types.
            if (withTex)
            {
                // 頂点カラー
                int drawOffset = (drawIndex << 2); // * 4
                // Each part owns four consecutive vertices: drawIndex 3 uses entries 12 to 15.
                if ((parts.flag & COLOR_OVERRIDE) == 0)
                {
                    // Keyframed colors are copied unless OverrideColor has put its own colors into
                    // these entries.
                    o_.vcolors[drawOffset + 0] = work.pcol[0];
                    o_.vcolors[drawOffset + 1] = work.pcol[1];
                    o_.vcolors[drawOffset + 2] = work.pcol[2];
                    o_.vcolors[drawOffset + 3] = work.pcol[3];
                }

                // テクスチャUV
                zoom = (u_orig + work.imgx) / texWidth;
                // UVs come from the pixel rectangle plus the IMG offsets: u_orig 64, imgx 16,
                // texWidth 256 give 0.3125.
                if (u != zoom)
                {
                    u = zoom;
                    o_.dirty = true;
                }
                zoom = (v_orig + work.imgy) / texHeight;
                if (v != zoom)
                {
                    v = zoom;
                    o_.dirty = true;
                }
                zoom = (w_orig + work.imgw) / texWidth;
                if (w != zoom)
                {
                    w = zoom;
                    o_.dirty = true;
                }
                zoom = (h_orig + work.imgh) / texHeight;
                if (h != zoom)
                {
                    h = zoom;
                    o_.dirty = true;
                }
                // Size in pixels also includes the IMG width and height offsets.
                zoom = w_orig + work.imgw;
                if (width != zoom)
                {
                    width = zoom;
                    o_.dirty = true;
                }
                zoom = h_orig + work.imgh;
                if (height != zoom)
                {
                    height = zoom;
                    o_.dirty = true;
                }
                // Pivot in pixels: width 100 with cell pivot, origin and orfx all 0 gives cx 50,
                // the middle; each 0.1 added moves it 10 pixels.
                zoom = width * (0.5f + cell_pivotX + parts.originX + work.orfx);
                if (cx != zoom)
                {
                    cx = zoom;
                    o_.dirty = true;
                }
                zoom = height * (0.5f + cell_pivotY + parts.originY + work.orfy);
                if (cy != zoom)
                {
                    cy = zoom;
                    o_.dirty = true;
                }
                // A hidden part keeps its UVs up to date but writes no vertices, alpha or flips.
                if ((flag & FLAG_HIDE) != 0)
                {
                    return true;
                }

                float _master_x = o_.xofs;
                float _master_y = o_.yofs;
                z = 0.0f;

                // Display size and pivot in scaled pixels; the quad is laid out around the pivot
                // at (0, 0).
                float dispW = width * zoom_h;
                float dispH = height * zoom_v;
                float originX = cx * zoom_h;
                float originY = cy * zoom_v;

                float x0, x1, x2, x3;
                float y0, y1, y2, y3;
                // Horizontal flip swaps the left and right UVs; with FLAG_IMGFLIP the quad keeps
                // its place, otherwise it is also mirrored around the pivot, e.g. pivot 50 and
                // width 100 give x from -50 to 50 either way, now mirrored.
                if ((flag & FLAG_HFLIP) != 0)
                {
                    o_.texCoords[drawOffset + 0].x = u + this.w;
                    o_.texCoords[drawOffset + 1].x = u + this.w;
                    o_.texCoords[drawOffset + 2].x = u;
                    o_.texCoords[drawOffset + 3].x = u;
                    // FLAG_IMGFLIP keeps the unflipped quad geometry so only the image is
                    // mirrored.
                    if ((flag & FLAG_IMGFLIP) != 0)
                    {
                        x0 = 0.0f - originX;
                        x1 = 0.0f - originX;
                        x2 = 0.0f - originX + dispW;
                        x3 = 0.0f - originX + dispW;
                    }
                    else
                    {
                        x0 = originX - dispW;
                        x1 = originX - dispW;
                        x2 = originX;
                        x3 = originX;
                    }
                }
                else
                {
                    o_.texCoords[drawOffset + 0].x = u;
                    o_.texCoords[drawOffset + 1].x = u;
                    o_.texCoords[drawOffset + 2].x = u + this.w;
                    o_.texCoords[drawOffset + 3].x = u + this.w;
                    x0 = 0.0f - originX;
                    x1 = 0.0f - originX;
                    x2 = 0.0f - originX + dispW;
                    x3 = 0.0f - originX + dispW;
                }
                // V is written as 1 - v because Unity's texture coordinates start at the bottom
                // while the pixel rectangle counts from the top.
                if ((flag & FLAG_VFLIP) != 0)
                {
                    o_.texCoords[drawOffset + 0].y = 1 - (v + this.h);
                    o_.texCoords[drawOffset + 1].y = 1 - (v + 0);
                    o_.texCoords[drawOffset + 2].y = 1 - (v + this.h);
                    o_.texCoords[drawOffset + 3].y = 1 - (v + 0);
                    if ((flag & FLAG_IMGFLIP) != 0)
                    {
                        y0 = 0.0f - originY;
                        y1 = 0.0f - originY + dispH;
                        y2 = 0.0f - originY;
                        y3 = 0.0f - originY + dispH;
                    }
                    else
                    {
                        y0 = originY - dispH;
                        y1 = originY;
                        y2 = originY - dispH;
                        y3 = originY;
                    }
                }
                else
                {
                    o_.texCoords[drawOffset + 0].y = 1 - (v + 0);
                    o_.texCoords[drawOffset + 1].y = 1 - (v + this.h);
                    o_.texCoords[drawOffset + 2].y = 1 - (v + 0);
                    o_.texCoords[drawOffset + 3].y = 1 - (v + this.h);
                    y0 = 0.0f - originY;
                    y1 = 0.0f - originY + dispH;
                    y2 = 0.0f - originY;
                    y3 = 0.0f - originY + dispH;
                }
                // The part's position is added on top of the component's xofs and yofs.
                _master_x += x;
                _master_y += y;

                // 頂点変形

                if ((flag & FLAG_VTRANS) != 0)
                {
                    // Corner offsets are stored as corners 1 to 4, going around the quad, while
                    // vertices run 0 top-left, 1 bottom-left, 2 top-right, 3 bottom-right, so
                    // corner 2 goes to vertex 2, corner 3 to vertex 3 and corner 4 to vertex 1.
                    x0 += work.vert[0];
                    y0 += work.vert[1];
                    x1 += work.vert[6];
                    y1 += work.vert[7];
                    x2 += work.vert[2];
                    y2 += work.vert[3];
                    x3 += work.vert[4];
                    y3 += work.vert[5];
                }

                // 回転考慮付きの頂点座標を作る

                if (rot == 0)
                {
                    // No rotation: the pivot-relative corners are only moved to the part's
                    // position.
                    o_.vertices[drawOffset + 0].x = _master_x + x0;
                    o_.vertices[drawOffset + 0].y = _master_y + y0;
                    o_.vertices[drawOffset + 0].z = z;

                    o_.vertices[drawOffset + 1].x = _master_x + x1;
                    o_.vertices[drawOffset + 1].y = _master_y + y1;
                    o_.vertices[drawOffset + 1].z = z;

                    o_.vertices[drawOffset + 2].x = _master_x + x2;
                    o_.vertices[drawOffset + 2].y = _master_y + y2;
                    o_.vertices[drawOffset + 2].z = z;

                    o_.vertices[drawOffset + 3].x = _master_x + x3;
                    o_.vertices[drawOffset + 3].y = _master_y + y3;
                    o_.vertices[drawOffset + 3].z = z;
                }
                else
                {
                    // Rotates each corner by -rot around the pivot before moving it to the part's
                    // position; the sign matches the y negation applied further down.
                    float sinrot = Mathf.Sin(-rot);
                    float cosrot = Mathf.Cos(-rot);
                    // 回転考慮
                    o_.vertices[drawOffset + 0].x = _master_x + (x0 * cosrot - y0 * sinrot);
                    o_.vertices[drawOffset + 0].y = _master_y + (x0 * sinrot + y0 * cosrot);
                    o_.vertices[drawOffset + 0].z = z;

                    o_.vertices[drawOffset + 1].x = _master_x + (x1 * cosrot - y1 * sinrot);
                    o_.vertices[drawOffset + 1].y = _master_y + (x1 * sinrot + y1 * cosrot);
                    o_.vertices[drawOffset + 1].z = z;

                    o_.vertices[drawOffset + 2].x = _master_x + (x2 * cosrot - y2 * sinrot);
                    o_.vertices[drawOffset + 2].y = _master_y + (x2 * sinrot + y2 * cosrot);
                    o_.vertices[drawOffset + 2].z = z;

                    o_.vertices[drawOffset + 3].x = _master_x + (x3 * cosrot - y3 * sinrot);
                    o_.vertices[drawOffset + 3].y = _master_y + (x3 * sinrot + y3 * cosrot);
                    o_.vertices[drawOffset + 3].z = z;
                }

                // 半透明
                o_.texCoords2[drawOffset + 0].x = work.tran * transparency_;
                // Alpha goes in uv2.x as the part's tran times the component's transparency: 0.5 *
                // 0.8 = 0.4.
                o_.texCoords2[drawOffset + 1].x = work.tran * transparency_;
                o_.texCoords2[drawOffset + 2].x = work.tran * transparency_;
                o_.texCoords2[drawOffset + 3].x = work.tran * transparency_;

                // 上下逆転
                o_.vertices[drawOffset + 0].y = o_.vertices[drawOffset + 0].y * -1;
                // Negates y so the data's downward y axis becomes Unity's upward one.
                o_.vertices[drawOffset + 1].y = o_.vertices[drawOffset + 1].y * -1;
                o_.vertices[drawOffset + 2].y = o_.vertices[drawOffset + 2].y * -1;
                o_.vertices[drawOffset + 3].y = o_.vertices[drawOffset + 3].y * -1;
                // 左右逆転
                if (o_.masterHFlip)
                {
                    // masterHFlip mirrors every vertex around x = 0 of the component.
                    float pos_x = 0;
                    o_.vertices[drawOffset + 0].x = pos_x - (o_.vertices[drawOffset + 0].x - pos_x);
                    o_.vertices[drawOffset + 1].x = pos_x - (o_.vertices[drawOffset + 1].x - pos_x);
                    o_.vertices[drawOffset + 2].x = pos_x - (o_.vertices[drawOffset + 2].x - pos_x);
                    o_.vertices[drawOffset + 3].x = pos_x - (o_.vertices[drawOffset + 3].x - pos_x);
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Combines the parent's evaluated values into w: flips and hide, transparency, position
        /// (scaled and rotated by the parent), scale and angle. The parent's top, its values at
        /// time 0, serves as the reference, so an inherit rate scales only the change since time 0.
        /// The part must have a parent; callers check getParent first.
        /// </summary>
        public void calcInherit(float sec, ref SSWork w)
        {
            // The position starts from this part's own evaluated offset, which is scaled and
            // rotated into the parent's space below.
            DSSParts p = getParent();
            float posx = w.posx;
            float posy = w.posy;

            // Files flagged SSA_VER5 use this branch: position, scale and angle always follow the
            // parent in full, while flips, hide and transparency follow their inherit rates.
            if ((parts.flag & SSA_VER5) != 0)
            {
                // A nonzero inherit rate and a flipped parent toggle this part's flip, so flipping
                // twice cancels.
                if (FLPH.inherit != 0)
                {
                    if (p.work.flph != 0) // 親の反転をみるかどうか
                    {
                        w.flph ^= 1;
                    }
                }
                if (FLPV.inherit != 0)
                {
                    if (p.work.flpv != 0) // 親の反転をみるかどうか
                    {
                        w.flpv ^= 1;
                    }
                }
                if (HIDE.inherit != 0)
                {
                    if (p.work.hide != 0)  // 親の非表示を自分の非表示にするかどうか
                    {
                        w.hide |= 1;
                    }
                }
                // Transparency inherits by rate: top 1, parent now 0.5 and rate 1 multiply by 0.5;
                // rate 0.5 gives 0.75; rate 0 keeps the time-0 value.
                if (TRAN.inherit != 0)
                {
                    if (p.top.tran != 0)
                    {
                        // Dividing by p.top.tran is only reached when it is nonzero; the else
                        // branch covers a zero reference value.
                        w.tran *= p.top.tran * (1 + (p.work.tran / p.top.tran - 1) * TRAN.inherit);
                    }
                    else
                    {
                        w.tran *= (p.work.tran - p.top.tran) * TRAN.inherit;
                    }
                }
                // The offset is scaled by the parent's current scale, then rotated by the parent's
                // angle, before the parent's position is added.
                posx *= p.work.scax;
                posy *= p.work.scay;

                float _sinrot = Mathf.Sin((-p.work.angl));
                float _cosrot = Mathf.Cos((-p.work.angl));
                float _w = (posx * _cosrot - (posy * _sinrot));
                float _postx = (posx * _sinrot + (posy * _cosrot));
                posx = _w;
                posy = _postx;
                // top plus (work - top) reduces to the parent's current position, so the full
                // parent position is used.
                w.posx = (p.top.posx + (p.work.posx - p.top.posx) + posx);
                w.posy = (p.top.posy + (p.work.posy - p.top.posy) + posy);
                // With a nonzero reference this reduces to multiplying by the parent's current
                // scale.
                if (p.top.scax != 0)
                {
                    w.scax *= p.top.scax * (1 + (p.work.scax / p.top.scax - 1));
                }
                else
                {
                    w.scax *= p.work.scax - p.top.scax;
                }
                if (p.top.scay != 0)
                {
                    w.scay *= p.top.scay * (1 + (p.work.scay / p.top.scay - 1));
                }
                else
                {
                    w.scay *= p.work.scay - p.top.scay;
                }
                // The parent's full current angle is added.
                w.angl += p.top.angl + (p.work.angl - p.top.angl);
            }
            else
            {
                // Older-format branch: a flipped parent mirrors this part's offset, unless
                // FLAG_IMGFLIP is set, and toggles its flip.
                if (p.work.flph != 0)
                {
                    if ((flag & FLAG_IMGFLIP) == 0)
                    {
                        posx *= -1;
                    }
                    w.flph ^= 1;
                }
                // A horizontally flipped part, unless FLAG_IMGFLIP is set, turns the other way, so
                // its angle is negated.
                if (w.flph != 0 && (flag & FLAG_IMGFLIP) == 0)
                {
                    w.angl *= -1;
                }
                if (p.work.flpv != 0)
                {
                    if ((flag & FLAG_IMGFLIP) == 0)
                    {
                        posy *= -1;
                    }
                    w.flpv ^= 1;
                }
                if (w.flpv != 0 && (flag & FLAG_IMGFLIP) == 0)
                {
                    // A vertical flip turns 30 degrees into -30 minus 180 degrees, the angle
                    // mirrored top to bottom.
                    w.angl = (-w.angl) - Mathf.PI;
                }

                // A hidden parent always hides this part in this branch.
                if (p.work.hide != 0)
                {
                    w.hide |= 1;
                }

                // Each inheritance step here applies only when this part's own track is used, and
                // factors of 1 or angles of 0 skip the arithmetic.
                if (SCAX.use)
                {
                    if (p.work.scax != 1)
                    {
                        posx *= p.work.scax;
                    }
                }
                if (SCAY.use)
                {
                    if (p.work.scay != 1)
                    {
                        posy *= p.work.scay;
                    }
                }
                if (ANGL.use)
                {
                    if (p.work.angl != 0)
                    {
                        float sinrot = Mathf.Sin((-p.work.angl));
                        float cosrot = Mathf.Cos((-p.work.angl));
                        double _w = (posx * cosrot - (posy * sinrot));
                        double _postx = (posx * sinrot + (posy * cosrot));
                        posx = (float)(_w);
                        posy = (float)(_postx);
                    }
                }
                // Position inherits by rate: a parent that moved from 0 to 10 with POSX.inherit
                // 0.5 adds 5 to this part's offset.
                if (POSX.use)
                {
                    w.posx = (float)(p.top.posx + (p.work.posx - p.top.posx) * POSX.inherit + posx);
                }
                if (POSY.use)
                {
                    w.posy = (float)(p.top.posy + (p.work.posy - p.top.posy) * POSY.inherit + posy);
                }
                // Scale inherits like transparency: top 1, parent now 2 and rate 0.5 multiply by
                // 1.5.
                if (SCAX.use)
                {
                    if (p.top.scax != 0)
                    {
                        w.scax *= p.top.scax * (1 + (p.work.scax / p.top.scax - 1) * SCAX.inherit);
                    }
                    else
                    {
                        w.scax *= (p.work.scax - p.top.scax) * SCAX.inherit;
                    }
                }
                if (SCAY.use)
                {
                    if (p.top.scay != 0)
                    {
                        w.scay *= p.top.scay * (1 + (p.work.scay / p.top.scay - 1) * SCAY.inherit);
                    }
                    else
                    {
                        w.scay *= (p.work.scay - p.top.scay) * SCAY.inherit;
                    }
                }
                // Angle inherits the parent's change since time 0 scaled by the rate, added to the
                // parent's time-0 angle.
                if (ANGL.use)
                {
                    w.angl += p.top.angl + (p.work.angl - p.top.angl) * ANGL.inherit;
                }
                // Transparency follows the same rate formula as in the SSA_VER5 branch.
                if (TRAN.use)
                {
                    if (p.top.tran != 0)
                    {
                        w.tran *= p.top.tran * (1 + (p.work.tran / p.top.tran - 1) * TRAN.inherit);
                    }
                    else
                    {
                        w.tran *= (p.work.tran - p.top.tran) * TRAN.inherit;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the static angle and, when the angle track is in use, writes rad into each of its
        /// keyframes so the track yields rad.
        /// </summary>
        public void setAngle(float rad)
        {
            parts.angle = rad;
            if (ANGL.use)
            {
                ANGL.keyframes.ForEach(kf => { kf.f = rad; });
            }
        }
        /// <summary>
        /// Scale setters follow the same pattern as setAngle for their own axis.
        /// </summary>
        public void setScaleX(float scale)
        {
            parts.scaleX = scale;
            if (SCAX.use)
            {
                SCAX.keyframes.ForEach(kf => { kf.f = scale; });
            }
        }
        public void setScaleY(float scale)
        {
            parts.scaleY = scale;
            if (SCAY.use)
            {
                SCAY.keyframes.ForEach(kf => { kf.f = scale; });
            }
        }
        // 初期化後に指定可能

        public float getPosX()
        {
            return x;
        }

        public float getPosY()
        {
            return y;
        }

        /// <summary>
        /// Left edge of the displayed quad: position minus the scaled pivot.
        /// </summary>
        public float getX()
        {
            return (x - cx * zoom_h);
        }

        /// <summary>
        /// Top edge in the same way, in the data's y direction before negation.
        /// </summary>
        public float getY()
        {
            return (y - cy * zoom_v);
        }

        /// <summary>
        /// Displayed width and height include the zoom, which already carries ppScale.
        /// </summary>
        public float getWidth()
        {
            return (width * zoom_h);
        }

        public float getHeight()
        {
            return (height * zoom_v);
        }

        void setPos(float px, float py)
        {
            x = px;
            y = py;
        }

        void setPosX(float px)
        {
            x = px;
        }

        void setPosY(float py)
        {
            y = py;
        }

        void setPos(Vector2 pos)
        {
            x = pos.x;
            y = pos.y;
        }

        void setSize(float w, float h)
        {
            width = w;
            height = h;
        }

        void setCenter(float ox, float oy)
        {
            cx = ox;
            cy = oy;
        }

        float getCenterX()
        {
            return cx;
        }

        float getCenterY()
        {
            return cy;
        }

        Vector2 getCenter()
        {
            return new Vector2(cx, cy);
        }

        void setScale(float sx, float sy)
        {
            zoom_h = sx;
            zoom_v = sy;
        }

        void setRot(float rad)
        {
            rot = rad;
        }

        public float getRot()
        {
            return rot;
        }

        public float getZoomH()
        {
            return zoom_h;
        }

        public float getZoomV()
        {
            return zoom_v;
        }

        /// <summary>
        /// Returns the evaluated transparency of the current frame, after inheritance.
        /// </summary>
        public float getTran()
        {
            return work.tran;
        }

        void setBlendType(BLEND_TYPE bt)
        {
            blendType = bt;
        }

        void setVcBlendType(BLEND_TYPE bt)
        {
            vcBlendType = bt;
        }

        /// <summary>
        /// Flag setters used once by initWithData to seed the flags from the part record;
        /// applySSWork then keeps them in step with work each frame.
        /// </summary>
        void setHFlip(int f)
        {
            if (f != 0)
            {
                flag |= FLAG_HFLIP;
            }
            else
            {
                flag &= ~FLAG_HFLIP;
            }
        }

        void setVFlip(int f)
        {
            if (f != 0)
            {
                flag |= FLAG_VFLIP;
            }
            else
            {
                flag &= ~FLAG_VFLIP;
            }
        }

        void setHide(int f)
        {
            if (f != 0)
            {
                flag |= FLAG_HIDE;
            }
            else
            {
                flag &= ~FLAG_HIDE;
            }
        }

        /// <summary>
        /// Used by SpriteStudio.SetVisible with 0 to show and 1 to hide.
        /// </summary>
        public void setInvisible(int f)
        {
            invisible = f;
        }

        void setIMGFLIP(bool f)
        {
            if (f)
            {
                flag |= FLAG_IMGFLIP;
            }
            else
            {
                flag &= ~FLAG_IMGFLIP;
            }
        }

        /// <summary>
        /// Sets the alpha of the four vertex colors to 255 * alpha, truncated, keeping their RGB.
        /// </summary>
        void setAlpha(float alpha)
        {
            int drawOffset = drawIndex * 4;
            o_.vcolors[drawOffset + 0] = new Color32(o_.vcolors[drawOffset + 0].r, o_.vcolors[drawOffset + 0].g, o_.vcolors[drawOffset + 0].b, (byte)(0xff * alpha));
            o_.vcolors[drawOffset + 1] = new Color32(o_.vcolors[drawOffset + 1].r, o_.vcolors[drawOffset + 1].g, o_.vcolors[drawOffset + 1].b, (byte)(0xff * alpha));
            o_.vcolors[drawOffset + 2] = new Color32(o_.vcolors[drawOffset + 2].r, o_.vcolors[drawOffset + 2].g, o_.vcolors[drawOffset + 2].b, (byte)(0xff * alpha));
            o_.vcolors[drawOffset + 3] = new Color32(o_.vcolors[drawOffset + 3].r, o_.vcolors[drawOffset + 3].g, o_.vcolors[drawOffset + 3].b, (byte)(0xff * alpha));
        }

        /// <summary>
        /// Color converts to Color32 implicitly, so 1.0 becomes 255 in each channel.
        /// </summary>
        public void setVcolor(float r, float g, float b, float a)
        {
            int q = drawIndex << 2; // * 4

            o_.vcolors[q + 0] = o_.vcolors[q + 1] = o_.vcolors[q + 2] = o_.vcolors[q + 3] = new Color(r, g, b, a);
        }

        void setVcolor(uint col32)
        {
            int q = drawIndex << 2; // * 4

            o_.vcolors[q + 0] = o_.vcolors[q + 1] = o_.vcolors[q + 2] = o_.vcolors[q + 3] = i2c(col32);
        }

        public void setVcolor(Color32 col32)
        {
            int q = drawIndex << 2; // * 4

            o_.vcolors[q + 0] = o_.vcolors[q + 1] = o_.vcolors[q + 2] = o_.vcolors[q + 3] = col32;
        }

        void setVcolor(float r1, float g1, float b1, float a1, float r2, float g2, float b2, float a2, float r3, float g3, float b3, float a3, float r4, float g4, float b4, float a4)
        {
            int q = drawIndex << 2; // * 4

            o_.vcolors[q + 0] = new Color(r1, g1, b1, a1);
            o_.vcolors[q + 1] = new Color(r2, g2, b2, a2);
            o_.vcolors[q + 2] = new Color(r3, g3, b3, a3);
            o_.vcolors[q + 3] = new Color(r4, g4, b4, a4);
        }

        void setVcolor(uint[] col32)
        {
            int drawOffset = drawIndex * 4;

            o_.vcolors[drawOffset + 0] = i2c(col32[0]);
            o_.vcolors[drawOffset + 1] = i2c(col32[1]);
            o_.vcolors[drawOffset + 2] = i2c(col32[2]);
            o_.vcolors[drawOffset + 3] = i2c(col32[3]);
        }

        void setVcolor(Color32[] col32)
        {
            int drawOffset = drawIndex * 4;

            o_.vcolors[drawOffset + 0] = col32[0];
            o_.vcolors[drawOffset + 1] = col32[1];
            o_.vcolors[drawOffset + 2] = col32[2];
            o_.vcolors[drawOffset + 3] = col32[3];
        }

        void setVcolor(uint[] col32a, uint[] col32b, float rate)
        {
            int drawOffset = drawIndex * 4;

            for (int index = 0; index < 4; index++)
            {
                o_.vcolors[drawOffset + index] = Color32.Lerp(i2c(col32a[index]), i2c(col32b[index]), rate);
            }
        }

        void setVcolor(Color32[] col32a, Color32[] col32b, float rate)
        {
            int drawOffset = drawIndex * 4;

            for (int index = 0; index < 4; index++)
            {
                o_.vcolors[drawOffset + index] = Color32.Lerp(col32a[index], col32b[index], rate);
            }
        }

        void setVtrans()
        {
            flag &= ~FLAG_VTRANS;
        }

        void setVtrans(float x1, float y1, float x2, float y2, float x3, float y3, float x4, float y4)
        {
            vtrans[0] = x1;
            vtrans[1] = y1;
            vtrans[2] = x2;
            vtrans[3] = y2;
            vtrans[4] = x3;
            vtrans[5] = y3;
            vtrans[6] = x4;
            vtrans[7] = y4;
            flag |= FLAG_VTRANS;
        }

        /// <summary>
        /// Links both ways; null children are ignored.
        /// </summary>
        public void addChild(DSSParts child)
        {
            if (child != null)
            {
                child.setParent(this);
                children.Add(child);
            }
        }

        public DSSParts getChild(int no)
        {
            return children[no];
        }

        public void setParent(DSSParts p)
        {
            parent = p;
        }

        public DSSParts getParent()
        {
            return parent;
        }

        public void setName(string str)
        {
            name = str;
        }

        public string getName()
        {
            return name;
        }

        public int getNumChild()
        {
            return children.Count;
        }
    }

    /// <summary>
    /// Values of one part evaluated at one time; the fields match the static record's position,
    /// angle, scale, transparency and priority, plus flips, hide, blends, corner colors, corner
    /// offsets and image and origin offsets. All numbers start at 0 and colors at white.
    /// </summary>
    private class SSWork
    {
        public float posx = 0; // parts.posX
        public float posy = 0; // parts.posY
        public float angl = 0; // parts.angle
        public float scax = 0; // parts.scaleX
        public float scay = 0; // parts.scaleY
        public float tran = 0; // parts.transparency
        public float prio = 0; // parts.priority
        public int flph = 0;
        public int flpv = 0;
        public int hide = 0;
        public BLEND_TYPE blend = BLEND_TYPE.NONE;
        /// <summary>
        /// Four corner colors, filled by interpolatePCOL and copied into the vertex colors by
        /// applySSWork.
        /// </summary>
        public Color32[] pcol = {
            Color.white, Color.white, Color.white, Color.white
        };
        public BLEND_TYPE vcblend;
        /// <summary>
        /// Corner offsets x1, y1 through x4, y4 from the vertex track.
        /// </summary>
        public float[] vert = new float[8];
        public float imgx = 0;
        public float imgy = 0;
        public float imgw = 0;
        public float imgh = 0;
        /// <summary>
        /// Pivot offsets added to the 0.5 center in applySSWork.
        /// </summary>
        public float orfx, orfy;

        public SSWork()
        {
        }

        public SSWork DeepCopy()
        {
            SSWork ret = new SSWork();
            ret.posx = posx;
            ret.posy = posy;
            ret.angl = angl;
            ret.scax = scax;
            ret.scay = scay;
            ret.tran = tran;
            ret.prio = prio;
            ret.flph = flph;
            ret.flpv = flpv;
            ret.blend = blend;
            ret.vcblend = vcblend;
            for (int q = 0; q < 4; q++)
            {
                ret.pcol[q] = pcol[q];
            }
            for (int q = 0; q < 8; q++)
            {
                ret.vert[q] = vert[q];
            }
            ret.imgx = imgx;
            ret.imgy = imgy;
            ret.imgw = imgw;
            ret.imgh = imgh;
            ret.orfx = orfx;
            ret.orfy = orfy;

            return ret;
        }
    }

    /// <summary>
    /// Playback phases: IN runs until loopTime, LOOP repeats the span from loopTime to outTime, OUT
    /// plays from outTime until totalTime, then FINISH.
    /// </summary>
    public enum INOUT : int
    {
        NA = 0,
        IN,
        LOOP,
        OUT,
        FINISH,
        ACTIVE,
        ACTIVE_FINISH,
    }

    public enum SpriteStudioDebugDisp : int
    {
        None = 0,
        ShowParts,
        ShowHit,
        ShowUserRect,
    }

    /// <summary>
    /// A stored width or height of 0 means the loaded texture's own size is used.
    /// </summary>
    public struct TexInfo
    {
        public Texture2D tex;
        public Texture2D mask;
        public ushort width;
        public ushort height;
        public byte wrapMode;
        public byte filterMode;
        public byte hintDLTex;
    }

    /// <summary>
    /// Indexed by the part record's texIdx and the CELL keyframe numbers, in the order the file
    /// lists them.
    /// </summary>
    List<TexInfo> texture;
    List<DSS_CELL> cells;
    List<DSSParts> parts;

    /// <summary>
    /// Rebuilt each LateUpdate from the NORMAL parts that are not hidden or invisible.
    /// </summary>
    List<DSSParts> drawParts;

    /// <summary>
    /// Maps a label name, with its leading '@' or '#' removed, to its time in seconds.
    /// </summary>
    Dictionary<string, float> labels;
    /// <summary>
    /// Remembers name-to-index lookups that GetPartsID found; names not found are not stored.
    /// </summary>
    Dictionary<string, int> partsIndexCache;

    float ppXofs = 0.0f;

    MeshRenderer meshRenderer;
    Mesh mesh;
    int numNormalParts;
    /// <summary>
    /// Four entries per NORMAL part; indices holds one six-entry triangle list per part.
    /// </summary>
    Vector3[] vertices;
    Vector2[] texCoords;
    Vector2[] texCoords2;
    Color32[] vcolors;
    int[][] indices;
    bool showEdge = false;

    /// <summary>
    /// SetMasterHFlip sets this to mirror the whole animation around x = 0.
    /// </summary>
    bool masterHFlip = false;
    /// <summary>
    /// createSub points this at the component's own GameObject; applySSWork reads its local x for
    /// the ppXscale shift.
    /// </summary>
    GameObject refObject = null;

    /// <summary>
    /// Materials cached by texture name and blend code; materials is the per-frame list whose order
    /// matches the submesh order.
    /// </summary>
    Dictionary<string, Material> uniqMaterials;
    List<Material> materials;

    /// <summary>
    /// Set by any part change that affects the mesh; LateUpdate rebuilds the mesh and materials
    /// only when it is set, then clears it.
    /// </summary>
    bool dirty = false;

    /// <summary>
    /// AddComponent runs this, so every component starts with empty part, texture, cell, event,
    /// label and cache containers.
    /// </summary>
    private SpriteStudio()
    {
        parts = new List<DSSParts>();
        texture = new List<TexInfo>();
        cells = new List<DSS_CELL>();
        eventList = new SortedList<float, DSSEvent>();

        labels = new Dictionary<string, float>();
        partsIndexCache = new Dictionary<string, int>();
        visible = true;
        showEdge = false;
        masterHFlip = false;
        drawParts = new List<DSSParts>();
    }

    /// <summary>
    /// Caches whether asset bundles are in use: -1 before the first check, then 0 or 1 read once
    /// from the environment.
    /// </summary>
    static int useAssetBundle = -1;

    /// <summary>
    /// Returns -1 when the first three bytes are not 'D', 'S', 'S'; a different fourth byte is only
    /// logged and 0 is returned.
    /// </summary>
    static int checkMagic(BinaryReader reader, String name)
    {
        byte[] magic = reader.ReadBytes(4);
        if (magic[0] != 'D' || magic[1] != 'S' || magic[2] != 'S')
        {
            Debug.LogError(name + " is not dss format");
            return -1;
        }
        if (magic[3] != DSS_VERSION)
        {
            Debug.LogError(name + " dss version mismatch");
        }
        return 0;
    }

    /// <summary>
    /// True only on Android with asset bundles in use; readTextures, ReplaceAllTexture and
    /// getMaterial use it to choose the split color-and-mask textures.
    /// </summary>
    public static bool useEtc1()
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            return false;
        }
        if (useAssetBundle < 0)
        {
            useAssetBundle = SingletonBehaviour<ApplicationInfomation>.Instance.Environment.UseAssetBundle ? 1 : 0;
        }
        return useAssetBundle != 0;
    }

    /// <summary>
    /// True only on iPhone with asset bundles in use.
    /// </summary>
    public static bool usePVRTC()
    {
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            return false;
        }
        if (useAssetBundle < 0)
        {
            useAssetBundle = SingletonBehaviour<ApplicationInfomation>.Instance.Environment.UseAssetBundle ? 1 : 0;
        }
        return useAssetBundle != 0;
    }

    /// <summary>
    /// Reads numTex texture records: uint16 width and height, wrap, filter and hint bytes, one
    /// skipped byte and the name string, whose extension is dropped. For names picked by isDwt a
    /// platform variant is loaded with a suffix; when none is loaded the plain name is loaded with
    /// the mask set to the same texture.
    /// </summary>
    static void readTextures(BinaryReader reader, int numTex, ref List<TexInfo> dst, string tag = "SS")
    {
        for (int index = 0; index < numTex; index++)
        {
            TexInfo t;
            t = new TexInfo();
            t.width = reader.ReadUInt16();
            t.height = reader.ReadUInt16();
            t.wrapMode = reader.ReadByte();
            t.filterMode = reader.ReadByte();
            t.hintDLTex = reader.ReadByte();
            reader.ReadByte();
            String name = Path.GetFileNameWithoutExtension(read_string(reader));
            if (isDwt(name))
            {
                if (useEtc1())
                {
                    t.tex = TextureCache.Load(name + "_cxwt", t.wrapMode, t.filterMode, true, t.hintDLTex != 0, tag);
                    t.mask = TextureCache.Load(name + "_mask", t.wrapMode, t.filterMode, true, t.hintDLTex != 0, tag);
                }
                else if (usePVRTC())
                {
                    // The PVRTC variant serves as its own mask.
                    t.tex = TextureCache.Load(name + "_cxwp", t.wrapMode, t.filterMode, true, t.hintDLTex != 0, tag);
                    t.mask = t.tex;
                }
            }
            if (t.tex == null)
            {
                t.tex = TextureCache.Load(name, t.wrapMode, t.filterMode, false, t.hintDLTex != 0, tag);
                t.mask = t.tex;
            }
            dst.Add(t);
        }
    }

    /// <summary>
    /// Reads all numAnim names even after a match, leaving the reader at the first animation block;
    /// with duplicate names the last match wins, and -1 means not found.
    /// </summary>
    static int getAnimIndex(BinaryReader reader, int numAnim, String name)
    {
        int result = -1;
        List<String> names = new List<string>();
        for (int i = 0; i < numAnim; i++)
        {
            names.Add(read_string(reader));
            if (names[i] == name)
            {
                result = i;
            }
        }
        if (result < 0)
        {
            Debug.LogError(name + " not found");
        }
        return result;
    }

    /// <summary>
    /// Reads the animation header; the first four bytes, skipped here, are the field Create reads
    /// as a block size when skipping earlier animations. totalTime is compared with time in seconds
    /// everywhere it is used.
    /// </summary>
    void readAnimHeader(BinaryReader reader)
    {
        reader.ReadUInt32(); // R
        totalTime = reader.ReadSingle(); // フレーム数
        fps = reader.ReadByte();
        flag = reader.ReadByte(); // 予備
        numParts = reader.ReadInt16(); // パーツ数
    }

    /// <summary>
    /// Builds the animation's parts from the reader: labels from user data, ROOT part settings and
    /// scripts, and the other parts added to parts with their scripts parsed into events. It then
    /// allocates the vertex arrays, adds a MeshFilter and MeshRenderer, links children to parents,
    /// and evaluates every part at time 0. Returns 0 in every path.
    /// </summary>
    int createSub(BinaryReader reader, string animName)
    {
        SetRefObject(gameObject);
        numNormalParts = 0;
        for (int i = 0; i < numParts; i++)
        {
            DSSParts p = new DSSParts(this);
            p.initWithData(reader, texture, ref numNormalParts);
            if ((p.parts.flag & SpriteStudio.HAVE_UDAT) != 0)
            {
                if (p.UDAT.use)
                {
                    SSATTRIBUTE attr = p.UDAT;
                    for (int pos = 0; pos < attr.keyframes.Count; pos++)
                    {
                        DSS_KEYFRAME keyframe = attr.keyframes[pos];
                        DSS_USERDATA udat = keyframe.udat;
                        if ((udat.flag & 0x8) != 0)
                        {
                            // "@name ..." and "#name ..." both register a label at the keyframe
                            // time, e.g. "#loop" registers "loop"; Dictionary.Add throws on a
                            // duplicate label name.
                            if (udat.str.StartsWith("@") || udat.str.StartsWith("#"))
                            {
                                // #で始まるのもラベル
                                string[] frag = udat.str.Split(' ');
                                labels.Add(frag[0].Substring(1), keyframe.time);
                            }
                        }
                    }
                }
            }
            if (p.parts.type == SSIO_PARTTYPE.ROOT)
            {
                // The ROOT position moves the GameObject itself rather than any part.
                gameObject.transform.Translate(p.parts.posX, p.parts.posY, 0);
                transparency = p.parts.transparency;
                if ((p.parts.flag & SpriteStudio.HAVE_UDAT) != 0)
                {
                    if (p.UDAT.use)
                    {
                        SSATTRIBUTE attr = p.UDAT;
                        for (int pos = 0; pos < attr.keyframes.Count; pos++)
                        {
                            DSS_KEYFRAME keyframe = attr.keyframes[pos];
                            DSS_USERDATA udat = keyframe.udat;
                            if ((udat.flag & 0x8) != 0)
                            {
                                // The markers only store times; parseScript still runs on the
                                // whole string, where the marker tokens are skipped.
                                if (udat.str.StartsWith("#in"))
                                {
                                    inTime = keyframe.time;
                                }
                                else if (udat.str.StartsWith("#loop"))
                                {
                                    loopTime = keyframe.time;
                                }
                                else if (udat.str.StartsWith("#out"))
                                {
                                    outTime = keyframe.time;
                                }
                                parseScript(keyframe.time, keyframe.udat);
                            }
                        }
                        // The in/loop/out phases start only when a loop or out marker is nonzero;
                        // a marker at time 0 counts as missing.
                        if (loopTime != 0 || outTime != 0)
                        {
                            inoutState = INOUT.IN;
                        }
                    }
                }
            }
            else
            {
                parts.Add(p);
                if ((p.parts.flag & SpriteStudio.HAVE_UDAT) != 0)
                {
                    if (p.UDAT.use)
                    {
                        SSATTRIBUTE attr = p.UDAT;
                        for (int pos = 0; pos < attr.keyframes.Count; pos++)
                        {
                            DSS_KEYFRAME keyframe = attr.keyframes[pos];
                            if (parseScript(keyframe.time, keyframe.udat))
                            {
                                // Clears the string bit on a keyframe whose script was accepted,
                                // so the text is not treated as a script again.
                                keyframe.udat.flag &= ~0x8; // 解析済み (重複スクリプト抑止)
                            }
                        }
                    }
                }
            }
        }
        // The ROOT part is not in parts, so from here numParts matches the list's length.
        numParts--;
        vertices = new Vector3[4 * numNormalParts];
        texCoords = new Vector2[4 * numNormalParts];
        texCoords2 = new Vector2[4 * numNormalParts];
        vcolors = new Color32[4 * numNormalParts];
        indices = new int[numNormalParts][];
        uniqMaterials = new Dictionary<string, Material>();
        materials = new List<Material>();

        mesh = new Mesh();
        MeshFilter meshFilter = gameObject.AddComponent<MeshFilter>();
        meshRenderer = gameObject.AddComponent<MeshRenderer>();
        meshRenderer.castShadows = false;
        meshRenderer.receiveShadows = false;

        // One submesh per NORMAL part; LateUpdate fills as many as there are drawn parts.
        mesh.subMeshCount = numNormalParts;
        mesh.vertices = vertices;
        mesh.uv = texCoords;
        mesh.uv2 = texCoords2;
        mesh.colors32 = vcolors;
        mesh.name = animName;
        meshFilter.mesh = mesh;

        // parts.parent indexes the parts list. The first time a parent gains a child its top is
        // evaluated at time 0, inherited from its own parent only when that link was made earlier
        // in this loop, then the child's work is combined with it.
        for (int index = 0; index < numParts; index++)
        {
            DSSParts parts = this.parts[index];
            parts.setSSWork(ref parts.work, 0);
            if (parts.parts.parent >= 0)
            {
                DSSParts p = this.parts[parts.parts.parent];
                p.addChild(parts);
                if (p.getNumChild() == 1)
                {
                    p.setSSWork(ref p.top, 0);
                    if (p.getParent() != null)
                    {
                        p.calcInherit(0, ref p.top);
                    }
                }
                parts.calcInherit(0, ref parts.work);
            }
            if (parts.parts.type == SSIO_PARTTYPE.NORMAL)
            {
                // Two triangles (0, 1, 2) and (1, 2, 3) cover the quad, matching the corner order
                // applySSWork writes.
                int offset = parts.drawIndex * 4;
                indices[parts.drawIndex] = new int[] {
                offset + 0,
                offset + 1,
                offset + 2,
                offset + 1,
                offset + 2,
                offset + 3
            };

                // Creates and caches the part's material ahead of time; applySSWork without
                // textures only syncs fields and flags.
                getMaterial(parts.tex, parts.mask, parts.blendType, parts.vcBlendType);
                parts.applySSWork(parts.work, transparency, false);
            }
            else if (parts.parts.type == SSIO_PARTTYPE.NULL)
            {
                parts.applySSWork(parts.work, transparency, false);
            }
            else if (parts.parts.type == SSIO_PARTTYPE.HITTEST)
            {
                parts.applySSWork(parts.work, transparency, false);
            }
        }
        // 最初は無条件に常に更新
        dirty = true;
        return 0;
    }

    /// <summary>
    /// Loads the file, checks the magic, validates animationNo, reads textures, cells and names,
    /// skips earlier animation blocks by their size field, and builds the chosen animation on a new
    /// GameObject named after the file. Returns null when the file is missing, the magic is wrong
    /// or the number is out of range.
    /// </summary>
    public static SpriteStudio Create(string filename, int animationNo = 0, bool hintDL = true, string tag = "SS")
    {
        TextAsset ta = SpriteStudio.load(filename, typeof(TextAsset), hintDL, tag) as TextAsset;

        if (ta == null)
        {
            return null;
        }

        byte[] buffer = ta.bytes;

        using (MemoryStream ms = new MemoryStream(buffer))
        using (BinaryReader reader = new BinaryReader(ms))
        {
            if (checkMagic(reader, filename) != 0)
            {
                return null;
            }
            // その他の情報
            short numTex = reader.ReadInt16(); // テクスチャ数
            // Counts are signed int16 values; the reserved field after them is read and dropped.
            short numCell = reader.ReadInt16(); // セル数
            short numAnim = reader.ReadInt16(); // アニメ数
            reader.ReadInt16(); // 予備

            // An out-of-range number returns before any GameObject is created.
            if (animationNo < 0 || animationNo >= numAnim)
            {
                Debug.LogError("animationNo(" + animationNo + ") out of range. " + filename);
                return null;
            }

            GameObject root = new GameObject();
            root.name = filename;
            SpriteStudio ss = root.AddComponent<SpriteStudio>();
            if (!string.IsNullOrEmpty(ss.dssname) || !string.IsNullOrEmpty(ss.animname))
            {
                Debug.LogError("property & create");
            }

            readTextures(reader, numTex, ref ss.texture, tag);
            for (int cellno = 0; cellno < numCell; cellno++)
            {
                DSS_CELL cell = SpriteStudio.readCell(reader);
                ss.cells.Add(cell);
            }

            List<String> names = new List<String>();
            for (int i = 0; i < numAnim; i++)
            {
                names.Add(read_string(reader));
            }
            // Each earlier block starts with its total size including the four size bytes: a size
            // of 1000 reads 996 more bytes.
            for (int i = animationNo; i > 0; i--)
            {
                int sz = reader.ReadInt32(); // sizeof
                reader.ReadBytes(sz - 4);
            }
            ss.readAnimHeader(reader);
            if (ss.createSub(reader, names[animationNo]) < 0)
            {
                Destroy(root);
                return null;
            }
            ss.dssname = filename;
            ss.animname = names[animationNo];
            ss.anim_no = animationNo;
            ss.created = true;
            return ss;
        }

    }

    /// <summary>
    /// Same as the numeric Create, except that the animation is chosen by name through
    /// getAnimIndex.
    /// </summary>
    public static SpriteStudio Create(string filename, string animationName, bool hintDL = true, string tag = "SS")
    {
        TextAsset ta = load(filename, typeof(TextAsset), hintDL, tag) as TextAsset;

        if (ta == null)
        {
            return null;
        }

        byte[] buffer = ta.bytes;

        using (MemoryStream ms = new MemoryStream(buffer))
        using (BinaryReader reader = new BinaryReader(ms))
        {
            if (checkMagic(reader, filename) != 0)
            {
                return null;
            }
            short numTex = reader.ReadInt16(); // テクスチャ数
            short numCell = reader.ReadInt16(); // セル数
            short numAnim = reader.ReadInt16(); // アニメ数
            reader.ReadInt16(); // 予備

            GameObject root = new GameObject();
            root.name = filename;
            SpriteStudio ss = root.AddComponent<SpriteStudio>();
            if (!string.IsNullOrEmpty(ss.dssname) || !string.IsNullOrEmpty(ss.animname))
            {
                Debug.LogError("property & create");
            }
            readTextures(reader, numTex, ref ss.texture, tag);
            for (int cellno = 0; cellno < numCell; cellno++)
            {
                DSS_CELL cell = SpriteStudio.readCell(reader);
                ss.cells.Add(cell);
            }
            int index = getAnimIndex(reader, numAnim, animationName);
            ss.anim_no = index;
            if (index < 0)
            {
                return null;
            }
            // Skips the blocks in front of the found index, as the numeric Create does.
            for (; index > 0; index--)
            {
                int sz = reader.ReadInt32(); // sizeof
                reader.ReadBytes(sz - 4);
            }
            ss.readAnimHeader(reader);
            if (ss.createSub(reader, animationName) < 0)
            {
                Destroy(root);
                return null;
            }
            ss.dssname = filename;
            ss.animname = animationName;
            ss.created = true;
            return ss;
        }
    }

    /// <summary>
    /// Builds every animation in the file, one GameObject each, reading the blocks one after
    /// another, so each createSub must consume exactly its block. Texture and cell entries are
    /// copied into each component; if any build fails, every object made so far is destroyed and
    /// null is returned.
    /// </summary>
    public static SpriteStudio[] CreateAll(string filename, bool active = false, bool hintDL = true, string tag = "SS")
    {
        TextAsset ta = load(filename, typeof(TextAsset), hintDL, tag) as TextAsset;

        if (ta == null)
        {
            return null;
        }

        byte[] buffer = ta.bytes;
        using (MemoryStream ms = new MemoryStream(buffer))
        using (BinaryReader reader = new BinaryReader(ms))
        {
            if (checkMagic(reader, filename) != 0)
            {
                return null;
            }
            // その他の情報
            short numTex = reader.ReadInt16(); // テクスチャ数
            // The texture and cell lists are read once and copied into each component.
            short numCell = reader.ReadInt16(); // セル数
            short numAnim = reader.ReadInt16(); // アニメ数
            reader.ReadInt16(); // 予備

            List<TexInfo> texs = new List<TexInfo>();
            List<DSS_CELL> cells = new List<DSS_CELL>();

            readTextures(reader, numTex, ref texs, tag);
            for (int cellno = 0; cellno < numCell; cellno++)
            {
                DSS_CELL cell = SpriteStudio.readCell(reader);
                cells.Add(cell);
            }

            List<String> names = new List<String>();
            for (int i = 0; i < numAnim; i++)
            {
                names.Add(read_string(reader));
            }
            List<SpriteStudio> ret = new List<SpriteStudio>();

            for (int i = 0; i < numAnim; i++)
            {
                GameObject root = new GameObject();
                root.name = filename;
                SpriteStudio ss = root.AddComponent<SpriteStudio>();
                if (!string.IsNullOrEmpty(ss.dssname) || !string.IsNullOrEmpty(ss.animname))
                {
                    Debug.LogError("property & create");
                }
                for (int t = 0; t < numTex; t++)
                {
                    ss.texture.Add(texs[t]);
                }
                for (int q = 0; q < numCell; q++)
                {
                    ss.cells.Add(cells[q]);
                }
                // No skipping is needed here: the previous createSub left the reader at the next
                // block.
                ss.readAnimHeader(reader);
                if (ss.createSub(reader, names[i]) < 0)
                {
                    Destroy(root);
                    foreach (SpriteStudio created in ret)
                    {
                        Destroy(created.gameObject);
                    }
                    return null;
                }
                ss.dssname = filename;
                ss.animname = names[i];
                ss.anim_no = i;
                ss.created = true;
                ss.gameObject.SetActive(active);
                ret.Add(ss);
            }
            return ret.ToArray();
        }
    }

    /// <summary>
    /// Reads only as far as the name table, skipping texture records (eight bytes plus the name)
    /// and cell records with the same layout that readTextures and readCell use.
    /// </summary>
    public static string[] GetAnimationList(string filename, string tag = "SS")
    {
        TextAsset ta = load(filename, typeof(TextAsset), true, tag) as TextAsset;

        if (ta == null)
        {
            return null;
        }

        byte[] buffer = ta.bytes;
        using (MemoryStream ms = new MemoryStream(buffer))
        using (BinaryReader reader = new BinaryReader(ms))
        {
            if (checkMagic(reader, filename) != 0)
            {
                return null;
            }

            short numTex = reader.ReadInt16(); // テクスチャ数
            short numCell = reader.ReadInt16(); // セル数
            short numAnim = reader.ReadInt16(); // アニメ数
            reader.ReadInt16(); // 予備

            for (int t = 0; t < numTex; t++)
            {
                reader.ReadUInt16();
                reader.ReadUInt16();
                reader.ReadByte();
                reader.ReadByte();
                reader.ReadInt16();
                read_string(reader);
            }
            for (int q = 0; q < numCell; q++)
            {
                readCell(reader);
            }
            List<String> names = new List<String>();
            for (int i = 0; i < numAnim; i++)
            {
                names.Add(read_string(reader));
            }

            return names.ToArray();
        }
    }

    public string GetAnimname()
    {
        return animname;
    }

    /// <summary>
    /// Looping replaces the in/loop/out handling in UpdateWithDelta.
    /// </summary>
    public void SetLoop(bool f)
    {
        /* 再生ループ */
        loop = f;
    }

    public void SetAutoHide(bool f)
    {
        autoHide = f;
    }

    public void SetAutoDestroy(bool f)
    {
        autoDestroy = f;
    }

    public float GetTime()
    {
        /* 現在アニメの秒数 */
        return time;
    }

    public float GetTotalTime()
    {
        /* アニメの最大秒数 */
        return totalTime;
    }

    /// <summary>
    /// Frame number truncated from seconds: time 1.5 at fps 30 gives 45.
    /// </summary>
    public int GetFrame()
    {
        /* 現在アニメのフレーム数取得 */
        return (int)(time * fps);
    }

    public void SetTime(float sec)
    {
        /* 再生位置セット(秒) */
        time = sec;
    }

    public void SetTimeWithState(float sec, INOUT state)
    {
        /* 再生位置セット(秒) */
        inoutState = state;
        time = sec;
    }

    /// <summary>
    /// Converts a frame to seconds: frame 45 at fps 30 gives 1.5.
    /// </summary>
    public void SetFrame(int frame)
    {
        /* 再生位置セット(フレーム) */
        SetTime((float)frame / fps);
    }

    /// <summary>
    /// True within one frame of the end: totalTime 2 at fps 30 is true from about 1.9667.
    /// </summary>
    public bool IsFinalFrame()
    {
        if (time >= totalTime - (1.0f / fps))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True only once time is strictly past totalTime.
    /// </summary>
    public bool IsFinished()
    {
        /* 再生が終了 */
        return (time > totalTime);
    }

    public INOUT GetInOutState()
    {
        return inoutState;
    }

    /// <summary>
    /// Starts the in phase from the "#in" time.
    /// </summary>
    public void StartInAnimation()
    {
        inoutState = INOUT.IN;
        SetTime(inTime);
    }

    /// <summary>
    /// Jumps straight to the loop phase at the "#loop" time.
    /// </summary>
    public void StartLoopAnimation()
    {
        inoutState = INOUT.LOOP;
        SetTime(loopTime);
    }

    /// <summary>
    /// Only from NA, IN or LOOP, so repeated calls do not restart the out phase once it has begun.
    /// </summary>
    public void StartOutAnimation()
    {
        if (inoutState < INOUT.OUT)
        {
            inoutState = INOUT.OUT;
            SetTime(outTime);
        }
    }

    public void SetSpeed(float sp)
    {
        /* 再生速度 */
        speed = sp;
    }

    public void EnableFixedDelta(float delta)
    {
        fixedDelta = delta;
        isFixedDelta = true;
    }

    /// <summary>
    /// One frame per Update, from the header's fps.
    /// </summary>
    public void EnableFixedDelta()
    {
        fixedDelta = 1.0f / fps;
        isFixedDelta = true;
    }

    public void DisableFixedDelta()
    {
        isFixedDelta = false;
    }

    /// <summary>
    /// The name overloads resolve through partsIndex, which falls back to part 0 with a logged
    /// error when the name is missing.
    /// </summary>
    public void SetAngle(int partsId, float rad)
    {
        /* パーツの角度設定 */
        parts[partsId].setAngle(rad);
    }

    public void SetAngle(string partsName, float rad)
    {
        SetAngle(partsIndex(partsName), rad);
    }

    public void SetScaleX(int partsId, float scale)
    {
        /* パーツの拡縮率設定(1.0f=等倍) */
        parts[partsId].setScaleX(scale);
    }

    public void SetScaleX(string partsName, float scale)
    {
        SetScaleX(partsIndex(partsName), scale);
    }

    public void SetScaleY(int partsId, float scale)
    {
        /* パーツの拡縮率設定(1.0f=等倍) */
        parts[partsId].setScaleY(scale);
    }

    public void SetScaleY(string partsName, float scale)
    {
        SetScaleY(partsIndex(partsName), scale);
    }

    /// <summary>
    /// Sets the part's texture and pixel origin and recomputes the normalized UVs with the current
    /// width and height; a texw or texh of 0 uses the texture's size. LateUpdate sees the texture
    /// differ from old_tex and rebuilds the material.
    /// </summary>
    public int ReplaceTexture(int partsId, Texture2D tex, Texture2D mask, short u, short v, short texw = 0, short texh = 0)
    {
        var p = parts[partsId];
        p.tex = tex;
        p.mask = mask;
        p.texWidth = texw != 0 ? texw : p.tex.width;
        p.texHeight = texh != 0 ? texh : p.tex.height;
        p.parts.u = p.u_orig = u;
        p.parts.v = p.v_orig = v;
        p.u = (float)p.parts.u / (float)p.texWidth;
        p.v = (float)p.parts.v / (float)p.texHeight;
        p.w = (float)p.parts.w / (float)p.texWidth;
        p.h = (float)p.parts.h / (float)p.texHeight;
        return 0;
    }

    public int ReplaceTexture(string partsName, Texture2D tex, Texture2D mask, short u, short v, short texw = 0, short texh = 0)
    {
        return ReplaceTexture(partsIndex(partsName), tex, mask, u, v, texw, texh);
    }

    /// <summary>
    /// Keeps the pixel rectangle and only renormalizes it for the new texture size.
    /// </summary>
    public int ReplaceTextureNoUV(int partsId, Texture2D tex, Texture2D mask, short texw = 0, short texh = 0)
    {
        var p = parts[partsId];
        p.tex = tex;
        p.mask = mask;
        p.texWidth = texw != 0 ? texw : p.tex.width;
        p.texHeight = texh != 0 ? texh : p.tex.height;
        p.u = (float)p.parts.u / (float)p.texWidth;
        p.v = (float)p.parts.v / (float)p.texHeight;
        p.w = (float)p.parts.w / (float)p.texWidth;
        p.h = (float)p.parts.h / (float)p.texHeight;
        return 0;
    }

    public int ReplaceTextureNoUV(string partsName, Texture2D tex, Texture2D mask = null, short texw = 0, short texh = 0)
    {
        return ReplaceTextureNoUV(partsIndex(partsName), tex, mask, texw, texh);
    }

    public int ReplaceTexture(int partsId, TexInfo tinfo, short u, short v, short texw = 0, short texh = 0)
    {
        var p = parts[partsId];
        p.tex = tinfo.tex;
        p.mask = tinfo.mask;
        p.texWidth = texw != 0 ? texw : p.tex.width;
        p.texHeight = texh != 0 ? texh : p.tex.height;
        p.parts.u = p.u_orig = u;
        p.parts.v = p.v_orig = v;
        p.u = (float)p.parts.u / (float)p.texWidth;
        p.v = (float)p.parts.v / (float)p.texHeight;
        p.w = (float)p.parts.w / (float)p.texWidth;
        p.h = (float)p.parts.h / (float)p.texHeight;
        return 0;
    }

    public int ReplaceTexture(string partsName, TexInfo tinfo, short u, short v, short texw = 0, short texh = 0)
    {
        return ReplaceTexture(partsIndex(partsName), tinfo, u, v, texw, texh);
    }

    public int ReplaceTextureNoUV(int partsId, TexInfo tinfo, short texw = 0, short texh = 0)
    {
        var p = parts[partsId];
        p.tex = tinfo.tex;
        p.mask = tinfo.mask;
        p.texWidth = texw != 0 ? texw : p.tex.width;
        p.texHeight = texh != 0 ? texh : p.tex.height;
        p.u = (float)p.parts.u / (float)p.texWidth;
        p.v = (float)p.parts.v / (float)p.texHeight;
        p.w = (float)p.parts.w / (float)p.texWidth;
        p.h = (float)p.parts.h / (float)p.texHeight;
        return 0;
    }

    public int ReplaceTextureNoUV(string partsName, TexInfo tinfo, short texw = 0, short texh = 0)
    {
        return ReplaceTextureNoUV(partsIndex(partsName), tinfo, texw, texh);
    }

    /// <summary>
    /// Texture names with these prefixes are the ones loaded with the "_cxwt", "_mask" or "_cxwp"
    /// variants in readTextures and ReplaceAllTexture.
    /// </summary>
    static bool isDwt(string texname)
    {
        if (texname.StartsWith("act_ch"))
        {
            return true;
        }
        if (texname.StartsWith("battle_bg"))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Loads newTexture with the same variant rules as readTextures and puts it on every part whose
    /// current texture name starts with oldTexture; the variant loads ask for a TextAsset, and when
    /// the as-cast gives no Texture2D the plain name is loaded instead.
    /// </summary>
    public void ReplaceAllTexture(string oldTexture, string newTexture)
    {
        Texture2D tex2d = null;
        Texture2D mask = null;
        if (isDwt(oldTexture))
        {
            if (useEtc1())
            {
                tex2d = SpriteStudio.load(newTexture + "_cxwt", typeof(TextAsset)) as Texture2D;
                mask = SpriteStudio.load(newTexture + "_mask", typeof(TextAsset)) as Texture2D;
            }
            else if (usePVRTC())
            {
                tex2d = SpriteStudio.load(newTexture + "_cxwp", typeof(TextAsset)) as Texture2D;
                mask = tex2d;
            }
        }
        if (tex2d == null)
        {
            tex2d = SpriteStudio.load(newTexture, typeof(Texture2D)) as Texture2D;
            mask = tex2d;
        }
        for (int i = 0; i < numParts; i++)
        {
            DSSParts p = parts[i];
            if (p.tex != null)
            {
                // Logs every part's texture name while scanning.
                Debug.Log("" + i + " " + p.tex.name);
            }
            if (p.tex != null && p.tex.name.StartsWith(oldTexture))
            {
                p.tex = tex2d;
                p.mask = mask;
            }
        }
    }

    public Texture2D GetPartsTexture(int partsId)
    {
        return parts[partsId].tex;
    }

    public Texture2D GetPartsTexture(string partsName)
    {
        return GetPartsTexture(partsIndex(partsName));
    }

    /// <summary>
    /// Sets the pixel origin; applySSWork recomputes u and v from u_orig plus the IMG offsets on
    /// the next drawn frame.
    /// </summary>
    public void SetUV(int partsId, short u, short v)
    {
        DSSParts p = parts[partsId];
        p.parts.u = p.u_orig = u;
        p.parts.v = p.v_orig = v;
        p.u = (float)p.parts.u / (float)p.texWidth;
        p.v = (float)p.parts.v / (float)p.texHeight;
    }

    public void SetUV(string partsName, short u, short v)
    {
        SetUV(partsIndex(partsName), u, v);
    }

    public void SetUVOffset(int partsId, int uofs, int vofs)
    {
        // UV再計算のオーバヘッド削減
        DSSParts p = parts[partsId];
        // Written straight into work; setSSWork replaces these only when the part has IMGX or IMGY
        // keys.
        p.work.imgx = uofs;
        p.work.imgy = vofs;
    }

    public void SetUVOffset(string partsName, int uofs, int vofs)
    {
        SetUVOffset(partsIndex(partsName), uofs, vofs);
    }

    /// <summary>
    /// Sets the pixel size and the displayed size; SetTexWH below changes only the texture
    /// rectangle, and applySSWork recomputes width and height from w_orig and h_orig on the next
    /// drawn frame.
    /// </summary>
    public void SetWH(int partsId, short w, short h)
    {
        DSSParts p = parts[partsId];
        p.parts.w = p.w_orig = w;
        p.parts.h = p.h_orig = h;
        p.width = (float)w;
        p.height = (float)h;
        p.w = (float)p.parts.w / (float)p.texWidth;
        p.h = (float)p.parts.h / (float)p.texHeight;
    }

    public void SetWH(string partsName, short w, short h)
    {
        SetWH(partsIndex(partsName), w, h);
    }

    public void SetTexWH(int partsId, short w, short h)
    {
        DSSParts p = parts[partsId];
        p.parts.w = p.w_orig = w;
        p.parts.h = p.h_orig = h;
        p.w = (float)p.parts.w / (float)p.texWidth;
        p.h = (float)p.parts.h / (float)p.texHeight;
    }

    public void SetTexWH(string partsName, short w, short h)
    {
        SetTexWH(partsIndex(partsName), w, h);
    }

    /// <summary>
    /// Rectangle of the part relative to the GameObject's position plus xofs, with y flipped to
    /// match the negated vertices: bottom = base y - top edge - height. HITTEST parts use their
    /// zooms as width and height, offset by half the zoom.
    /// </summary>
    public Rect GetPartsRect(int partsId)
    {
        DSSParts p = parts[partsId];
        float masterposx = gameObject.transform.position.x + xofs;
        float masterposy = gameObject.transform.position.y - yofs;

        if (p.parts.type == SSIO_PARTTYPE.HITTEST)
        {
            float zoomX = p.getZoomH();
            float zoomY = p.getZoomV();

            return new Rect(
                masterposx + p.getX() - zoomX / 2,
                masterposy - p.getY() - p.getHeight() - zoomY / 2,
                zoomX,
                zoomY
                );
        }
        return new Rect(
            masterposx + p.getX(),
            masterposy - p.getY() - p.getHeight(),
            p.getWidth(),
            p.getHeight()
            );
    }

    public Rect GetPartsRect(string partsName)
    {
        return GetPartsRect(partsIndex(partsName));
    }

    /// <summary>
    /// Sets COLOR_OVERRIDE so keyframed colors no longer replace the vertex colors, writes the
    /// color to all four corners, and sets the vertex color blend, which defaults to MUL.
    /// </summary>
    public void OverrideColor(int partsId, float r, float g, float b, float a, BLEND_TYPE bt = BLEND_TYPE.MUL)
    {
        DSSParts p = parts[partsId];
        p.parts.flag |= COLOR_OVERRIDE; // override
        p.setVcolor(r, g, b, a);
        p.vcBlendType = p.work.vcblend = bt;
        dirty = true;
    }

    public void OverrideColor(string partsName, float r, float g, float b, float a, BLEND_TYPE bt = BLEND_TYPE.MUL)
    {
        OverrideColor(partsIndex(partsName), r, g, b, a, bt);
    }

    /// <summary>
    /// Applies the override to every NORMAL part.
    /// </summary>
    public void OverrideColor(float r, float g, float b, float a, BLEND_TYPE bt = BLEND_TYPE.MUL)
    {
        for (int i = 0; i < numParts; i++)
        {
            DSSParts p = parts[i];
            if (p.parts.type == SSIO_PARTTYPE.NORMAL)
            {
                p.parts.flag |= COLOR_OVERRIDE; // override
                p.setVcolor(r, g, b, a);
                p.vcBlendType = p.work.vcblend = bt;
            }
        }
        dirty = true;
    }

    public void OverrideColor(Color32 col32, BLEND_TYPE bt = BLEND_TYPE.MUL)
    {
        for (int i = 0; i < numParts; i++)
        {
            DSSParts p = parts[i];
            if (p.parts.type == SSIO_PARTTYPE.NORMAL)
            {
                p.parts.flag |= COLOR_OVERRIDE; // override
                p.setVcolor(col32);
                p.vcBlendType = p.work.vcblend = bt;
            }
        }
        dirty = true;
    }

    /// <summary>
    /// Linear search by name on the first lookup, cached afterwards; with duplicate names the first
    /// match wins, and a missing name returns -1 without being cached.
    /// </summary>
    public int GetPartsID(string name)
    {
        if (partsIndexCache.ContainsKey(name))
        {
            return partsIndexCache[name];
        }
        else
        {
            for (int i = 0; i < numParts; i++)
            {
                if (parts[i].name == name)
                {
                    partsIndexCache.Add(name, i);
                    return i;
                }
            }
            return -1;
        }
    }

    public void SetScale(float scale)
    {
        ppScale = scale;
    }

    public void SetXScale(float scale)
    {
        ppXscale = scale;
    }

    public void SetXOfs(float x)
    {
        ppXofs = x;
    }

#pragma warning disable 108
    public float GetScale()
    {
        return ppScale;
    }
#pragma warning restore 108

    public float GetXScale()
    {
        return ppXscale;
    }

    public float GetXOfs()
    {
        return ppXofs;
    }

    public void SetRefObject(GameObject obj)
    {
        refObject = obj;
    }

    /// <summary>
    /// Sets both pseudo-perspective factors used in applySSWork.
    /// </summary>
    public void SetPseudoPerspective(float scale, float xscale)
    {
        ppScale = scale;
        ppXscale = xscale;
    }

    /// <summary>
    /// Hides or shows a single part through its invisible field.
    /// </summary>
    public void SetVisible(int partsId, bool f)
    {
        parts[partsId].setInvisible(f ? 0 : 1);
    }

    public void SetVisible(string partsName, bool f)
    {
        parts[partsIndex(partsName)].setInvisible(f ? 0 : 1);
    }

    public float GetRot(int partsId)
    {
        return parts[partsId].getRot();
    }

    public float GetRot(string partsName)
    {
        return parts[partsIndex(partsName)].getRot();
    }

    public float GetZoomH(int partsId)
    {
        return parts[partsId].getZoomH();
    }

    public float GetZoomH(string partsName)
    {
        return parts[partsIndex(partsName)].getZoomH();
    }

    public float GetZoomV(int partsId)
    {
        return parts[partsId].getZoomV();
    }

    public float GetZoomV(string partsName)
    {
        return parts[partsIndex(partsName)].getZoomV();
    }

    public float GetTran(int partsId)
    {
        return parts[partsId].getTran();
    }

    public float GetTran(string partsName)
    {
        return parts[partsIndex(partsName)].getTran();
    }

    /// <summary>
    /// Length of the in phase; GetOutAnimationTime below is the length of the out phase up to
    /// totalTime.
    /// </summary>
    public float GetInAnimationTime()
    {
        return loopTime - inTime;
    }

    public float GetOutAnimationTime()
    {
        return totalTime - outTime;
    }

    public float GetInTime()
    {
        return inTime;
    }

    public float GetOutTime()
    {
        return outTime;
    }

    public void SetMasterHFlip(bool f)
    {
        masterHFlip = f;
    }

    public void ShowEdge(bool f)
    {
        showEdge = f;
    }

    /// <summary>
    /// Temporary speed: after time seconds of Time.deltaTime, UpdateWithDelta resets the speed to
    /// 1.
    /// </summary>
    public void SetSpeed(float sp, float time)
    {
        speed = sp;
        spTime = time;
    }

    public bool IsSpeedEffect()
    {
        return (spTime != 0.0f);
    }

    public void SetVisible(bool f = true)
    {
        visible = f;
    }

    public bool GetVisible()
    {
        return visible;
    }

    public float GetPosX()
    {
        return this.transform.localPosition.x + xofs;
    }

    public float GetPosY()
    {
        return this.transform.localPosition.y + yofs;
    }

    /// <summary>
    /// Tests the first touch against the part's rectangle, only while the state is LOOP or NA. The
    /// touch position is scaled by 1024 / Screen.height and shifted by the fixed offsets in the
    /// code: a 1536 x 2048 screen gives rate 0.5 and screen_x 0, so device point (768, 1024) maps
    /// to (0, 0).
    /// </summary>
    public bool CheckTouch(int partsId)
    {
        if (inoutState != INOUT.LOOP && inoutState != INOUT.NA)
        {
            return false;
        }
        Rect rect = GetPartsRect(partsId);
        TouchInfo touch = SingletonBehaviour<InputManager>.Instance.GetTouchInfo(0);
        if (touch.TouchType == TouchType.None)
        {
            return false;
        }
        float rate = 1024.0f / Screen.height;
        float screen_x = (768 - Screen.width * rate) / 2;
        float devpos_x = touch.DevicePos.x * rate + screen_x - 384;
        float devpos_y = (touch.DevicePos.y) * rate - 512;
        return rect.Contains(new Vector2(devpos_x, devpos_y));
    }

    public bool CheckTouch(string partsName)
    {
        return CheckTouch(partsIndex(partsName));
    }

    /// <summary>
    /// Builds a new GameObject with a copy of this component's playback state, parts, textures,
    /// cells, events, labels and vertex data. Parts are relinked to parents, event handlers bound
    /// to this instance are rebound to the copy so jumps and commands act on it, and a fresh mesh
    /// and renderer are created, with materials built on the copy's first rebuild.
    /// </summary>
    public SpriteStudio DeepCopy()
    {
        GameObject root = new GameObject();
        root.name = String.Copy(gameObject.name);
        SpriteStudio result = root.AddComponent<SpriteStudio>();
        result.DebugDisp = SpriteStudioDebugDisp.None;
        result.xofs = 0;
        result.yofs = 0;
        result.dssname = String.Copy(dssname);
        result.animname = String.Copy(animname);
        result.created = true;

        result.time = time;
        result.totalTime = totalTime;
        result.inoutState = inoutState;
        result.inTime = inTime;
        result.loopTime = loopTime;
        result.outTime = outTime;
        result.fps = fps;
        result.flag = flag;
        result.name1 = name1;
        result.numParts = numParts;
        result.transparency = transparency;
        result.loop = loop;
        result.autoHide = autoHide;
        result.autoDestroy = autoDestroy;
        result.xflag = xflag;
        result.visible = visible;
        result.ppScale = ppScale;
        result.ppXscale = ppXscale;

        foreach (DSSParts subParts in parts)
        {
            result.parts.Add(subParts.DeepCopy(result));
        }
        foreach (DSSParts subParts in result.parts)
        {
            if (subParts.parts.parent >= 0)
            {
                result.parts[subParts.parts.parent].addChild(subParts);
            }
        }
        foreach (TexInfo texInfo in texture)
        {
            result.texture.Add(texInfo);
        }
        foreach (DSS_CELL cell in cells)
        {
            result.cells.Add(cell.DeepCopy());
        }
        for (int i = 0; i < eventList.Count; i++)
        {
            DSSEvent ev = eventList[eventList.Keys[i]];
            DSSEventHandler handler = ev.handler;
            // CreateDelegate with the same method on the copy makes cmdGoto and cmdCmd events act
            // on the copy, not on this instance.
            if (object.ReferenceEquals(handler.Target, this))
            {
                handler = (DSSEventHandler)Delegate.CreateDelegate(typeof(DSSEventHandler), result, handler.Method);
            }
            // Keys are unique in the source list, so no key is shifted when the copy adds them.
            result.AddEvent(eventList.Keys[i], handler, ev.param, ev.afterUpdate);
        }
        foreach (KeyValuePair<string, float> kv in labels)
        {
            result.labels.Add(kv.Key, kv.Value);
        }
        foreach (KeyValuePair<string, int> kv in partsIndexCache)
        {
            result.partsIndexCache.Add(kv.Key, kv.Value);
        }
        result.showEdge = showEdge;
        result.masterHFlip = masterHFlip;
        result.numNormalParts = numNormalParts;
        result.vertices = new Vector3[4 * numNormalParts];
        result.texCoords = new Vector2[4 * numNormalParts];
        result.texCoords2 = new Vector2[4 * numNormalParts];
        result.vcolors = new Color32[4 * numNormalParts];
        result.indices = new int[numNormalParts][];
        for (int index = 0; index < 4 * numNormalParts; index++)
        {
            result.vertices[index] = this.vertices[index];
            result.texCoords[index] = this.texCoords[index];
            result.texCoords2[index] = this.texCoords2[index];
            result.vcolors[index] = this.vcolors[index];
        }
        for (int index = 0; index < numNormalParts; index++)
        {
            result.indices[index] = new int[] {
            this.indices[index][0],
            this.indices[index][1],
            this.indices[index][2],
            this.indices[index][3],
            this.indices[index][4],
            this.indices[index][5]
        };
        }
        result.uniqMaterials = new Dictionary<string, Material>();
        result.materials = new List<Material>();
        result.mesh = new Mesh();
        MeshFilter meshFilter = root.AddComponent<MeshFilter>();

        result.meshRenderer = root.AddComponent<MeshRenderer>();
        result.meshRenderer.castShadows = false;
        result.meshRenderer.receiveShadows = false;
        result.mesh.subMeshCount = result.numNormalParts;
        result.mesh.vertices = result.vertices;
        result.mesh.uv = result.texCoords;
        result.mesh.uv2 = result.texCoords2;
        result.mesh.colors32 = result.vcolors;
        result.mesh.name = String.Copy(this.mesh.name);
        meshFilter.mesh = result.mesh;
        return result;
    }

    public void SetTransparency(float tr)
    {
        transparency = tr;
    }

    public float GetTransparency()
    {
        return transparency;
    }

    /// <summary>
    /// Static position from the part record; the Disp getters below return the evaluated position
    /// of the current frame.
    /// </summary>
    public float GetPartsPosX(int partsId)
    {
        return parts[partsId].parts.posX;
    }

    public float GetPartsPosX(string partsName)
    {
        return parts[partsIndex(partsName)].parts.posX;
    }

    public float GetPartsPosY(int partsId)
    {
        return parts[partsId].parts.posY;
    }

    public float GetPartsPosY(string partsName)
    {
        return parts[partsIndex(partsName)].parts.posY;
    }

    public float GetPartsDispX(int partsId)
    {
        return parts[partsId].work.posx;
    }

    public float GetPartsDispX(string partsName)
    {
        return parts[partsIndex(partsName)].work.posx;
    }

    public float GetPartsDispY(int partsId)
    {
        return parts[partsId].work.posy;
    }

    public float GetPartsDispY(string partsName)
    {
        return parts[partsIndex(partsName)].work.posy;
    }

    // PRIVATE
    DSS_USERDATA GetUserData(int partsId, float sec = 0)
    {
        return null;
    }

    int checkPress(int partsId)
    {
        return 0;
    }

    int GetPartsNum()
    {
        return parts.Count;
    }

    DSSParts GetParts(int id)
    {
        /* パーツ */
        return parts[id];
    }

    DSSParts GetParts(String name)
    {
        /* パーツ */
        return parts[partsIndex(name)];
    }

    public TexInfo GetTexInfo(int texId)
    {
        return texture[texId];
    }

    public Texture2D GetTexture(int texId)
    {
        /* テクスチャ */
        return texture[texId].tex;
    }

    public Texture2D GetMaskTexture(int texId)
    {
        return texture[texId].mask;
    }

    DSS_CELL GetCell(int cellNo)
    {
        return cells[cellNo];
    }

    float getPartsOriginX(int partsId)
    {
        return parts[partsId].parts.originX;
    }

    float getPartsOriginY(int partsId)
    {
        return parts[partsId].parts.originY;
    }

    void setXFlag(int x)
    {
        xflag = x;
    }

    int getXFlag()
    {
        return xflag;
    }

    /// <summary>
    /// A missing name is logged and mapped to part 0, so name-based calls never see -1.
    /// </summary>
    int partsIndex(string name)
    {
        int index = GetPartsID(name);
        if (index < 0)
        {
            index = 0;
            Debug.LogError("parts name '" + name + "' not found.");
        }
        return index;
    }

    /// <summary>
    /// Returns the cached material for the texture name and blend pair, or creates one with
    /// DSSMultiShader. The key appends blendType * 256 + vcblend to the name: texture "a" with
    /// blend 1 and vcblend 2 gives "a258". Blend factors are set per blend type, and MASK_RGB is
    /// enabled for split ETC1 textures.
    /// </summary>
    Material getMaterial(Texture2D tex, Texture2D mask, BLEND_TYPE blendType, BLEND_TYPE vcblend)
    {
        if (tex == null)
        {
            return null;
        }
        String key = tex.name + ((short)blendType * 256 + (short)vcblend);
        if (uniqMaterials.ContainsKey(key))
        {
            return uniqMaterials[key];
        }
        else
        {
            // Returns null, logged, when the shader cannot be found; LateUpdate still adds the
            // null entry to keep submesh and material indices aligned.
            Shader dssshader = Shader.Find("DSSMultiShader"); // Android対策
            if (dssshader == null)
            {
                Debug.LogError("DSSMultiShader not found");
                return null;
            }
            Material m = new Material(dssshader);
            m.name = key;
            m.SetTexture("_MainTex", tex);
            // Without a mask the main texture is bound as the mask too.
            if (mask != null)
            {
                m.SetTexture("_MaskTex", mask);
            }
            else
            {
                m.SetTexture("_MaskTex", tex);
            }
            if (useEtc1() && isDwt(tex.name))
            {
                m.EnableKeyword("MASK_RGB");
            }
            // PCOL_NONE is the starting keyword; LateUpdate replaces it with the keyword for the
            // part's vertex color blend.
            m.EnableKeyword("PCOL_NONE");
            // MUL multiplies the destination by the source color, ADD adds alpha-weighted color,
            // and any other type uses standard alpha blending.
            if (blendType == BLEND_TYPE.MUL)
            {
                m.SetInt("sfactor", (int)UnityEngine.Rendering.BlendMode.Zero);
                m.SetInt("dfactor", (int)UnityEngine.Rendering.BlendMode.SrcColor);
            }
            else if (blendType == BLEND_TYPE.ADD)
            {
                m.SetInt("sfactor", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
                m.SetInt("dfactor", (int)UnityEngine.Rendering.BlendMode.One);
            }
            else if (blendType == BLEND_TYPE.SUB)
            {
                Debug.LogError("SSAXTransBlendType.Sub not supported yet.");
                m.SetInt("sfactor", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
                m.SetInt("dfactor", (int)UnityEngine.Rendering.BlendMode.Zero);
            }
            else
            {
                m.SetInt("sfactor", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
                m.SetInt("dfactor", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
            }
            uniqMaterials.Add(key, m);
            return m;
        }
    }

    /// <summary>
    /// Looks in the resource cache first, then loads from an asset bundle or directly depending on
    /// hintDL and the asset bundle setting. A missing "_mask" asset returns null quietly; otherwise
    /// the other source is tried, with a warning when it finds the asset and an error when neither
    /// does.
    /// </summary>
    public static UnityEngine.Object load(string filename, Type type, bool hintDL = true, string tag = "SS")
    {
        if (useAssetBundle < 0)
        {
            useAssetBundle = SingletonBehaviour<ApplicationInfomation>.Instance.Environment.UseAssetBundle ? 1 : 0;
        }
        UnityEngine.Object ret = SingletonBehaviour<ResourceManager>.Instance.LoadCache(filename, type);
        if (ret != null)
        {
            return ret;
        }
        if (hintDL && useAssetBundle != 0)
        {
            ret = SingletonBehaviour<ResourceManager>.Instance.LoadForAssetBundle(filename, type, tag);
        }
        else
        {
            ret = SingletonBehaviour<ResourceManager>.Instance.LoadDirect(filename, type, tag);
        }
        if (ret != null)
        {
            return ret;
        }

        // A missing mask means the part has no separate mask.
        if (filename.EndsWith("_mask"))
        {
            return null; // mask not found simply no mask
        }

        if (useAssetBundle != 0)
        {
            if (hintDL)
            {
                ret = SingletonBehaviour<ResourceManager>.Instance.LoadDirect(filename, type, tag);
            }
            else
            {
                ret = SingletonBehaviour<ResourceManager>.Instance.LoadForAssetBundle(filename, type, tag);
            }
        }
        if (ret == null)
        {
            Debug.LogError(filename + " not found");
        }
        else
        {
            Debug.LogWarning(filename + " found (hint miss)");
        }
        return ret;
    }

    /// <summary>
    /// Scene-placed path: loads dssname and builds the animation named by animname; it does nothing
    /// when a Create method has already built the component.
    /// </summary>
    public void Start()
    {
        if (created)
        {
            return;
        }
        if (dssname == null)
        {
            Debug.LogError("null dss name SpriteStudio (maybe prefab?)");
            return;
        }
        TextAsset ta = SpriteStudio.load(dssname, typeof(TextAsset)) as TextAsset;

        if (ta == null)
        {
            return;
        }

        byte[] buffer = ta.bytes;

        using (MemoryStream ms = new MemoryStream(buffer))
        using (BinaryReader reader = new BinaryReader(ms))
        {
            if (checkMagic(reader, dssname) != 0)
            {
                return;
            }
            short numTex = reader.ReadInt16(); // テクスチャ数
            short numCell = reader.ReadInt16(); // セル数
            short numAnim = reader.ReadInt16(); // アニメ数
            reader.ReadInt16(); // 予備

            // Uses the default load tag, since no tag is serialized.
            readTextures(reader, numTex, ref texture);
            for (int cellno = 0; cellno < numCell; cellno++)
            {
                DSS_CELL cell = SpriteStudio.readCell(reader);
                cells.Add(cell);
            }

            int index = getAnimIndex(reader, numAnim, animname);
            if (index < 0)
            {
                return;
            }
            for (; index > 0; index--)
            {
                int sz = reader.ReadInt32(); // sizeof
                reader.ReadBytes(sz - 4);
            }
            readAnimHeader(reader);
            if (createSub(reader, animname) < 0)
            {
            }
        }
    }

    /// <summary>
    /// A fixed delta, when enabled, replaces the real frame time.
    /// </summary>
    public void Update()
    {
        // {# in 1.234} {# loop 4.567} {# out 5.000}
        if (isFixedDelta)
        {
            UpdateWithDelta(fixedDelta);
        }
        else
        {
            UpdateWithDelta(Time.deltaTime);
        }
    }

    /// <summary>
    /// Advances time by delta times speed, applies looping or the in/loop/out phases, fires events
    /// for the time passed, then evaluates every part and applies inheritance. With a delta of 0 or
    /// less, no events fire and no wrapping happens, but the parts are still evaluated at the
    /// current time.
    /// </summary>
    public void UpdateWithDelta(float delta)
    {
        float prevTime = time;
        time += (delta * speed);
        if (spTime > 0.0f)
        {
            spTime -= Time.deltaTime;
            if (spTime <= 0.0f)
            {
                spTime = 0.0f;
                speed = 1.0f;
            }
        }
        if (delta > 0.0f)
        {
            // Looping: events up to the overshoot fire first, then time wraps. totalTime 2,
            // prevTime 1.95 and time 2.05 fire [1.95, 2.05), set time 0.05, then fire [0, 0.05)
            // below.
            if (loop)
            {
                if (time > totalTime)
                {
                    checkEventRange(prevTime, time);
                    prevTime = 0.0f;
                    time -= totalTime;
                }
            }
            else
            {
                if (inoutState != INOUT.NA)
                {
                    // IN becomes LOOP once time passes loopTime.
                    if (inoutState == INOUT.IN && time > loopTime)
                    {
                        inoutState = INOUT.LOOP;
                    }
                    // Inside the loop phase, events up to outTime fire, then time wraps into
                    // [loopTime, outTime): loop 1, out 3 and time 3.2 give Repeat(2.2, 2) = 0.2,
                    // so time 1.2, then events [1, 1.2) fire below.
                    if (inoutState == INOUT.LOOP && time > outTime)
                    {
                        checkEventRange(prevTime, outTime);
                        prevTime = loopTime;
                        time = Mathf.Repeat(time - loopTime, outTime - loopTime) + loopTime;
                    }
                    // Only the OUT phase moves to FINISH once time passes totalTime.
                    if (inoutState == INOUT.OUT && time > totalTime)
                    {
                        inoutState = INOUT.FINISH;
                    }
                }
                // End of a non-looping animation; destroying first detaches from the parent and
                // returns so no destroyed parts are evaluated.
                if (time > totalTime)
                {
                    if (autoHide)
                    {
                        gameObject.SetActive(false);
                    }
                    if (autoDestroy)
                    {
                        transform.parent = null;
                        Destroy(gameObject);
                        return;
                    }
                }

            }
            checkEventRange(prevTime, time);
        }
        // All parts are evaluated before any inheritance, so each parent's work exists when its
        // children read it.
        bool hasParent = false;
        int index;
        // earlier first
        for (index = 0; index < numParts; index++)
        {
            // A child reads its parent's work after the parent's own calcInherit only when the
            // parent comes earlier in parts.
            DSSParts parts = this.parts[index];
            parts.setSSWork(ref parts.work, time);
            if (parts.getParent() != null)
            {
                hasParent = true;
            }
        }
        if (hasParent)
        {
            for (index = 0; index < numParts; index++)
            {
                DSSParts parts = this.parts[index];
                if (parts.getParent() != null)
                {
                    parts.calcInherit(time, ref parts.work);
                }
            }
        }
        if (delta > 0.0f)
        {
            // Events marked afterUpdate fire once the frame's values have been computed.
            checkEventRange(prevTime, time, true);
        }
    }

    /// <summary>
    /// Chooses the NORMAL parts to draw, syncs NULL and HITTEST parts and draws debug markers,
    /// writes the drawn parts' quads through applySSWork, and when dirty rebuilds the mesh: arrays
    /// are reassigned and each drawn part gets the next submesh index with its material. A part's
    /// material is rebuilt only when its texture, blends or the edge setting changed since it was
    /// last built.
    /// </summary>
    void LateUpdate()
    {
        drawParts.Clear();
        for (int index = 0; index < numParts; index++)
        {
            DSSParts parts = this.parts[index];
            if (parts.parts.type == SSIO_PARTTYPE.NORMAL)
            {
                // A NORMAL part is drawn only when both its evaluated hide and its invisible field
                // are 0; entering or leaving the list marks dirty.
                if (parts.work.hide == 0 && parts.invisible == 0)
                {
                    drawParts.Add(parts);
                    if (!parts.drawn)
                    {
                        parts.drawn = true;
                        dirty = true;
                    }
                }
                else if (parts.drawn)
                {
                    parts.drawn = false;
                    dirty = true;
                }
            }
            else if (parts.parts.type == SSIO_PARTTYPE.NULL)
            {
                parts.applySSWork(parts.work, transparency, false);
                if (DebugDisp == SpriteStudioDebugDisp.ShowHit)
                {
                    Vector3 center = gameObject.transform.position;
                    center.x += (parts.x - parts.cx);
                    center.y -= (parts.y - parts.cy);
                    // Yellow crosshair at the NULL part's pivot, with y flipped to match the mesh.
                    UIUtil.DebugCrossHair(center, Color.yellow);
                }
            }
            else if (parts.parts.type == SSIO_PARTTYPE.HITTEST)
            {
                parts.applySSWork(parts.work, transparency, false);
                if (DebugDisp == SpriteStudioDebugDisp.ShowHit)
                {
                    Vector3 p1 = gameObject.transform.position;
                    p1.x += (parts.x - parts.cx);
                    p1.y -= (parts.y - parts.cy);
                    Vector3 p2 = gameObject.transform.position;
                    p2.x += (parts.x - parts.cx + parts.width);
                    p2.y -= (parts.y - parts.cy + parts.height);
                    // Magenta box spanning the HITTEST part's size from its pivot corner.
                    UIUtil.DebugRect(p1, p2, Color.magenta);
                }
            }

            // A changed texture or blend, or a changed edge setting, forces a rebuild so the
            // material can be replaced.
            if (parts.tex != parts.old_tex || parts.blendType != parts.old_blendType
            || parts.vcBlendType != parts.old_vcBlendType || showEdge != parts.old_showEdge)
            {
                dirty = true;
            }
        }
        // 表示順に sort

        List<DSSParts> drawList = null;
        // Without visibility no vertices are written, and a rebuild leaves the mesh empty.
        if (visible)
        {
            if ((flag & 1) != 0)
            {
                // LINQ OrderBy is stable, so parts with equal priority keep their order in parts.
                drawList = drawParts.OrderBy(x => x.priority).ToList();
            }
            else
            {
                drawList = this.drawParts;
            }
            for (int index = 0; index < drawList.Count; index++)
            {
                drawList[index].applySSWork(drawList[index].work, transparency, true);
            }
        }

        // Unity の API を使って頂点バッファを更新
        if (!dirty)
        {
            return;
        }
        // The rebuild clears the mesh and reassigns the arrays, because applySSWork wrote into the
        // arrays and not into the mesh.
        dirty = false;
        materials.Clear();
        mesh.Clear();
        mesh.MarkDynamic();
        mesh.subMeshCount = numNormalParts;
        if (visible)
        {
            mesh.vertices = vertices;
            mesh.uv = texCoords;
            mesh.uv2 = texCoords2;
            mesh.colors32 = vcolors;
            int line = 0;
            for (int index = 0; index < drawList.Count; index++)
            {
                DSSParts p = drawList[index];
                if (p.tex != p.old_tex || p.blendType != p.old_blendType || p.vcBlendType != p.old_vcBlendType
                || showEdge != p.old_showEdge)
                {
                    // Materials are shared through the cache, so keyword changes here affect every
                    // part using the same texture and blend pair.
                    Material m = getMaterial(p.tex, p.mask, p.blendType, p.vcBlendType);
                    if (m != null)
                    {
                        m.DisableKeyword("PCOL_MIX");
                        m.DisableKeyword("PCOL_MUL");
                        m.DisableKeyword("PCOL_ADD");
                        m.DisableKeyword("PCOL_SUB");
                        m.DisableKeyword("PCOL_NONE");
                        // EDGE is enabled instead of a vertex color keyword while edges are shown.
                        if (showEdge)
                        {
                            m.EnableKeyword("EDGE");
                        }
                        else
                        {
                            switch (p.vcBlendType)
                            {
                                case BLEND_TYPE.MIX:
                                    m.EnableKeyword("PCOL_MIX");
                                    break;
                                case BLEND_TYPE.MUL:
                                    m.EnableKeyword("PCOL_MUL");
                                    break;
                                case BLEND_TYPE.ADD:
                                    m.EnableKeyword("PCOL_ADD");
                                    break;
                                case BLEND_TYPE.SUB:
                                    m.EnableKeyword("PCOL_SUB");
                                    break;
                                default:
                                    m.EnableKeyword("PCOL_NONE");
                                    break;
                            }
                        }
                    }
                    else
                    {
                        Debug.LogWarning("mat null " + p.name);
                    }
                    // Added even when null so materials[line] stays paired with submesh line.
                    materials.Add(m);
                    p.old_mat = m;
                    p.old_tex = p.tex;
                    p.old_blendType = p.blendType;
                    p.old_vcBlendType = p.vcBlendType;
                    p.old_showEdge = showEdge;
                }
                else
                {
                    // Unchanged parts reuse the material stored when it was last built.
                    materials.Add(p.old_mat);
                }
                // Submesh numbers follow the draw order, so a part's priority decides its drawing
                // order in the mesh.
                mesh.SetTriangles(indices[p.drawIndex], line++);
                if (DebugDisp == SpriteStudioDebugDisp.ShowParts)
                {
                    // Red outline of the part's quad through its four written vertices, offset by
                    // the GameObject's position.
                    Vector3 v0 = gameObject.transform.position;
                    v0.x += vertices[p.drawIndex * 4 + 0].x;
                    v0.y += vertices[p.drawIndex * 4 + 0].y;
                    Vector3 v1 = gameObject.transform.position;
                    v1.x += vertices[p.drawIndex * 4 + 1].x;
                    v1.y += vertices[p.drawIndex * 4 + 1].y;
                    Vector3 v2 = gameObject.transform.position;
                    v2.x += vertices[p.drawIndex * 4 + 2].x;
                    v2.y += vertices[p.drawIndex * 4 + 2].y;
                    Vector3 v3 = gameObject.transform.position;
                    v3.x += vertices[p.drawIndex * 4 + 3].x;
                    v3.y += vertices[p.drawIndex * 4 + 3].y;
                    UIUtil.DebugLine(new Vector2(v0.x, v0.y), new Vector2(v1.x, v1.y), Color.red);
                    UIUtil.DebugLine(new Vector2(v1.x, v1.y), new Vector2(v3.x, v3.y), Color.red);
                    UIUtil.DebugLine(new Vector2(v3.x, v3.y), new Vector2(v2.x, v2.y), Color.red);
                    UIUtil.DebugLine(new Vector2(v2.x, v2.y), new Vector2(v0.x, v0.y), Color.red);
                }
            }
        }
        // Assigns one material per drawn submesh; the materials setter takes a copy of the array.
        meshRenderer.materials = materials.ToArray(); // copy
    }
};
