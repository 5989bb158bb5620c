/*
 * Loads a binary sprite-animation asset from Resources and unpacks it into rectangles (MODULE),
 * animations built from layers of keyframes (ANIMATION, LAYER, TICK), an image name and size, and
 * a string table. The constructor loads the bytes and passes a BinaryReader to Parsing. Parsing
 * reads the stream strictly in sequence and seeks past sections it does not keep, so every read
 * and skip must match the file layout exactly. Animations are indexed by id in animations_id and,
 * once descriptions are read near the end, by DESC in animations_name. TICK.MiddleTick blends two
 * keyframes into a third for frames between them.
 */
using UnityEngine;

using System.IO;

using System.Collections.Generic;

using System.Text;

using System.Linq;

public class AF_SPRITE_DATA

{

    /// <summary>
    /// Parsing stores R and B as edges (L plus width, T plus height), not as sizes, so width is R -
    /// L.
    /// </summary>
    public class MODULE

    {

        public int L;

        public int T;

        public int R;

        public int B;

        public int CX;

        public int CY;

    }



    public class ANIMATION

    {

        public int ID;

        public string DESC;

        public int FPS = 20;

        /// <summary>
        /// Largest FRAME seen among all ticks of all layers of this animation, kept up to date
        /// while ticks are read.
        /// </summary>
        public int MAX_FRAME;

        /// <summary>
        /// Set when any tick's TagFRAME is at least 1000000 in magnitude, because the test uses
        /// integer division.
        /// </summary>
        public bool IS_FRAME_ANI;

        public LAYER[] LAYER_ARRAY;

    }



    public class LAYER

    {

        /// <summary>
        /// Remainder of the layer word modulo 131072; the quotient decides IS_TWIST.
        /// </summary>
        public int MODULE_INDEX;

        public bool IS_TWIST;

        public TICK[] TICK_ARRAY;

        public TICK RateTick = new TICK();
    }



    /// <summary>
    /// Keyframe of one layer: POS, SCALE, ROT and the four corner vectors are read as integers
    /// divided by 1024. The corners are only read for twist layers and otherwise stay zero. isEmpty
    /// starts true, is cleared by MiddleTick and set again by SetInit.
    /// </summary>
    public class TICK

    {

        public byte TICK_TYPE;

        public int FRAME;

        public Vector2 LT;

        public Vector2 RT;

        public Vector2 LB;

        public Vector2 RB;

        public Vector2 POS;

        public Vector2 SCALE;

        public bool FLIP_X;

        public bool FLIP_Y;

        public float ROT;

        public int BLEND;

        public Color32 COLOR;

        public int TagFRAME;

        public bool LINKNEXT = true;

        public bool isEmpty = true;

        public void SetInit()

        {

            this.isEmpty = true;

        }

        /// <summary>
        /// Linear blend at frame: num = (frame - tickA.FRAME) / (tickB.FRAME - tickA.FRAME), so A
        /// at 10, B at 20 and frame 15 give 0.5, and POS.x 0 and 4 give 2. With notMiddleCal, num
        /// is 0 and the result copies tickA. The two FRAME values must differ unless notMiddleCal
        /// is set. Type, flips, blend and TagFRAME are always taken from tickA, and LINKNEXT is
        /// forced true.
        /// </summary>
        public void MiddleTick(TICK tickA, TICK tickB, float frame, bool notMiddleCal = false)

        {

            this.isEmpty = false;

            float num = notMiddleCal ? 0f : (frame - tickA.FRAME) / (tickB.FRAME - tickA.FRAME);

            this.TICK_TYPE = tickA.TICK_TYPE;

            this.FRAME = (int)frame;

            this.LINKNEXT = true;

            this.POS.x = tickA.POS.x + (tickB.POS.x - tickA.POS.x) * num;

            this.POS.y = tickA.POS.y + (tickB.POS.y - tickA.POS.y) * num;

            this.SCALE.x = tickA.SCALE.x + (tickB.SCALE.x - tickA.SCALE.x) * num;

            this.SCALE.y = tickA.SCALE.y + (tickB.SCALE.y - tickA.SCALE.y) * num;

            this.FLIP_X = tickA.FLIP_X;

            this.FLIP_Y = tickA.FLIP_Y;

            this.ROT = tickA.ROT + (tickB.ROT - tickA.ROT) * num;

            this.BLEND = tickA.BLEND;

            // Each channel is blended in float and truncated by the byte cast, so 255 to 0 at 0.5
            // gives 127.5, stored as 127.
            this.COLOR.a = (byte)(tickA.COLOR.a + (tickB.COLOR.a - tickA.COLOR.a) * num);

            this.COLOR.r = (byte)(tickA.COLOR.r + (tickB.COLOR.r - tickA.COLOR.r) * num);

            this.COLOR.g = (byte)(tickA.COLOR.g + (tickB.COLOR.g - tickA.COLOR.g) * num);

            this.COLOR.b = (byte)(tickA.COLOR.b + (tickB.COLOR.b - tickA.COLOR.b) * num);

            this.TagFRAME = tickA.TagFRAME;

            this.LT.x = tickA.LT.x + (tickB.LT.x - tickA.LT.x) * num;

            this.LT.y = tickA.LT.y + (tickB.LT.y - tickA.LT.y) * num;

            this.RT.x = tickA.RT.x + (tickB.RT.x - tickA.RT.x) * num;

            this.RT.y = tickA.RT.y + (tickB.RT.y - tickA.RT.y) * num;

            this.LB.x = tickA.LB.x + (tickB.LB.x - tickA.LB.x) * num;

            this.LB.y = tickA.LB.y + (tickB.LB.y - tickA.LB.y) * num;

            this.RB.x = tickA.RB.x + (tickB.RB.x - tickA.RB.x) * num;

            this.RB.y = tickA.RB.y + (tickB.RB.y - tickA.RB.y) * num;

        }

    }



    /// <summary>
    /// Keyed by the id read from the file; module_array receives these keys as a list once all
    /// modules are read.
    /// </summary>
    public Dictionary<int, MODULE> module_list = new Dictionary<int, MODULE>();

    public List<int> module_array;

    public float img_Width;

    public float img_Height;

    public string img_Name;

    public Dictionary<int, ANIMATION> animations_id = new Dictionary<int, ANIMATION>();

    /// <summary>
    /// Filled only from the description table, keeping the first animation for each DESC.
    /// </summary>
    public Dictionary<string, ANIMATION> animations_name = new Dictionary<string, ANIMATION>();

    public Dictionary<string, string> script_name = new Dictionary<string, string>();

    public Material m_material;

    public bool isEmpty = true;

    /// <summary>
    /// If the asset "genesis/" + path is not found, the constructor returns with isEmpty still
    /// true; AF_STM treats that as a failed load. isEmpty is cleared before parsing, and exceptions
    /// from Parsing leave the constructor.
    /// </summary>
    public AF_SPRITE_DATA(string _filePath)

    {

        TextAsset textAsset = Resources.Load("genesis/" + _filePath, typeof(TextAsset)) as TextAsset;

        if (textAsset == null)

        {

            return;

        }

        BinaryReader binaryReader = new BinaryReader(new MemoryStream(textAsset.bytes));

        

        if (binaryReader != null)

        {

            this.isEmpty = false;

            this.Parsing(binaryReader);

            binaryReader.Close();

        }

    }

    public void Parsing(BinaryReader br)

    {

        // Skips 12 bytes before the module count.
        br.BaseStream.Seek(12L, SeekOrigin.Current);

        int count = br.ReadInt32();

        for (int i = 0; i < count; i++)

        {

            // Each module starts with an int that is read and discarded. The next int becomes the
            // key, and a repeated key makes Add throw.
            br.ReadInt32();

            MODULE module = new MODULE();

            this.module_list.Add(br.ReadInt32(), module);

            module.L = br.ReadInt32();

            module.T = br.ReadInt32();

            // Width and height become edges, e.g. L 10 with width 32 gives R 42.
            module.R = module.L + br.ReadInt32();

            module.B = module.T + br.ReadInt32();

            module.CX = br.ReadInt32();

            module.CY = br.ReadInt32();

            br.BaseStream.Seek(8L, SeekOrigin.Current);

        }

        this.module_array = this.module_list.Keys.ToList<int>();

        // Two sections are skipped here: each has 4 bytes, then a count, then entries of 12 and 16
        // bytes respectively.
        br.BaseStream.Seek(4L, SeekOrigin.Current);

        br.BaseStream.Seek(br.ReadInt32() * 12, SeekOrigin.Current);

        br.BaseStream.Seek(4L, SeekOrigin.Current);

        br.BaseStream.Seek(br.ReadInt32() * 16, SeekOrigin.Current);

        br.BaseStream.Seek(4L, SeekOrigin.Current);

        count = br.ReadInt32();

        for (int j = 0; j < count; j++)

        {

            br.ReadInt32();

            ANIMATION animation = new ANIMATION();

            int animationId = br.ReadInt32();

            this.animations_id.Add(animationId, animation);

            animation.ID = animationId;

            animation.FPS = br.ReadInt32();

            animation.LAYER_ARRAY = new LAYER[br.ReadInt32()];

            for (int k = 0; k < animation.LAYER_ARRAY.Length; k++)

            {

                int layerInfo = br.ReadInt32();

                LAYER layer = new LAYER();

                animation.LAYER_ARRAY[k] = layer;

                // 131077 gives IS_TWIST true and MODULE_INDEX 5, while 5 gives false and 5.
                layer.IS_TWIST = (layerInfo / 131072 > 0);

                layer.MODULE_INDEX = layerInfo % 131072;

                layer.TICK_ARRAY = new TICK[br.ReadInt32()];

                for (int l = 0; l < layer.TICK_ARRAY.Length; l++)

                {

                    TICK tick = new TICK();

                    layer.TICK_ARRAY[l] = tick;

                    tick.TICK_TYPE = (byte)br.ReadInt32();

                    tick.FRAME = br.ReadInt32();

                    // Fixed-point values: a stored 2048 becomes 2.0 and -512 becomes -0.5.
                    tick.POS = new Vector2(br.ReadInt32() / 1024f, br.ReadInt32() / 1024f);

                    tick.SCALE = new Vector2(br.ReadInt32() / 1024f, br.ReadInt32() / 1024f);

                    tick.ROT = br.ReadInt32() / 1024f;

                    tick.BLEND = br.ReadInt32();

                    uint colorValue = br.ReadUInt32();

                    // The top three bytes are inverted into r, g and b and the low byte becomes
                    // alpha unchanged, so 0x000000FF gives (255, 255, 255, 255).
                    tick.COLOR = new Color32((byte)(255u - (colorValue >> 24 & 255u)), (byte)(255u - (colorValue >> 16 & 255u)), (byte)(255u - (colorValue >> 8 & 255u)), (byte)(colorValue & 255u));

                    tick.TagFRAME = br.ReadInt32();

                    if (tick.TagFRAME / 1000000 != 0)

                    {

                        animation.IS_FRAME_ANI = true;

                    }

                    // Bit 0 sets LINKNEXT, bit 1 FLIP_X and bit 2 FLIP_Y; a value of 5 sets
                    // LINKNEXT and FLIP_Y.
                    int flags = br.ReadInt32();

                    tick.LINKNEXT = ((flags & 1) > 0);

                    tick.FLIP_X = ((flags >> 1 & 1) > 0);

                    tick.FLIP_Y = ((flags >> 2 & 1) > 0);



                    // The eight corner ints appear in the stream only for twist layers, so this
                    // branch keeps the reader aligned with IS_TWIST.
                    if (layer.IS_TWIST)

                    {

                        tick.LT = new Vector2(br.ReadInt32() / 1024f, br.ReadInt32() / 1024f);

                        tick.RT = new Vector2(br.ReadInt32() / 1024f, br.ReadInt32() / 1024f);

                        tick.LB = new Vector2(br.ReadInt32() / 1024f, br.ReadInt32() / 1024f);

                        tick.RB = new Vector2(br.ReadInt32() / 1024f, br.ReadInt32() / 1024f);

                    }

                    animation.MAX_FRAME = Mathf.Max(animation.MAX_FRAME, tick.FRAME);

                }

            }

        }

        br.BaseStream.Seek(4L, SeekOrigin.Current);



        br.ReadInt32();

        // BinaryReader.ReadString reads a string preceded by its 7-bit-encoded length.
        this.img_Name = br.ReadString();



        br.BaseStream.Seek(4L, SeekOrigin.Current);

        count = br.ReadInt32();

        for (int j = 0; j < count; j++)

        {

            // Key and value pairs; a repeated key makes Add throw.
            string scriptKey = br.ReadString();

            this.script_name.Add(scriptKey, br.ReadString());

        }



        br.BaseStream.Seek(4L, SeekOrigin.Current);



        // Two tables of int and string pairs are read only to advance the stream.
        count = br.ReadInt32();

        for (int j = 0; j < count; j++)

        {

            br.ReadInt32();

            br.ReadString();

        }



        count = br.ReadInt32();

        for (int j = 0; j < count; j++)

        {

            br.ReadInt32();

            br.ReadString();

        }



        count = br.ReadInt32();

        for (int j = 0; j < count; j++)

        {

            // descId must already be in animations_id or the indexer throws KeyNotFoundException.
            // DESC is overwritten every time, but the name lookup keeps the first animation
            // registered.
            int descId = br.ReadInt32();

            this.animations_id[descId].DESC = br.ReadString();

            if (!animations_name.ContainsKey(animations_id[descId].DESC))

            {

                this.animations_name.Add(animations_id[descId].DESC, this.animations_id[descId]);

            }
        }



        br.BaseStream.Seek(4L, SeekOrigin.Current);

        // The size is read as ints and stored as floats.
        this.img_Width = br.ReadInt32();

        this.img_Height = br.ReadInt32();

    }

    /// <summary>
    /// Returns 0 for an empty string. Otherwise it starts from 245245245, walks the UTF-8 bytes
    /// from last to first, adds each byte to a running shift, and XORs in that byte shifted left by
    /// shift modulo 32. It then mixes the result with its own one-bit shifts and negates it if
    /// negative.
    /// </summary>
    private int GetHash(string text)

    {

        byte[] bytes = Encoding.UTF8.GetBytes(text);

        if (bytes.Length == 0)

        {

            return 0;

        }

        int hash = 245245245;

        int i = bytes.Length - 1;

        int shift = hash;

        while (i >= 0)

        {

            hash ^= (int)bytes[i] << (shift += (int)bytes[i]) % 32;

            i--;

        }

        hash = (hash << 1) ^ (hash >> 1);

        hash = (hash < 0) ? (-hash) : hash;

        return hash;

    }
}
