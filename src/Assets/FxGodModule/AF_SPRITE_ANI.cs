/*
 * Plays frame-based sprite animations from AF_SPRITE_DATA by building a Unity mesh. Each image
 * layer becomes a quad, or an eight-vertex fan for twisted layers, and event and slot layers are
 * recorded for position queries. Update calls Rendering, which compares each public setting with
 * its _back copy to apply changes made from code or the inspector. GetList_Render then turns the
 * current time into a frame and rebuilds or patches the mesh, and Update(float) advances the time.
 * Triangles and UVs are rebuilt only while m_isMeshReset is set; other passes upload vertices and
 * colors only when they differ from cached copies.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[ExecuteInEditMode]
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class AF_SPRITE_ANI : MonoBehaviour {

    /// <summary>
    /// Loaded sprite data; while it is null nothing is drawn and Rendering stops right after its
    /// change checks.
    /// </summary>
    public AF_SPRITE_DATA m_ResData;
    /// <summary>
    /// Atlas texture found beside the data file; GetList_Render assigns it to the material when
    /// m_isTextureReset is set or the material has no texture.
    /// </summary>
    Texture m_ResTexture;

    public int m_visual_id;
    /// <summary>
    /// Each _back field holds the last applied value of its public twin; Rendering compares the
    /// pair, so assigning m_visual_id, m_visual_name, m_mesh_name or m_isNGUI directly takes effect
    /// on the next pass.
    /// </summary>
    int m_visual_id_back;
    public string m_visual_name = string.Empty;
    string m_visual_name_back = string.Empty;
    public bool m_isAutoUpdate = true;
    public bool m_isLoop = true;
    /// <summary>
    /// In play mode, reaching the last frame with this set switches once to m_next_visual_id and
    /// then clears the flag.
    /// </summary>
    public bool m_isNextAuto;
    public bool m_isPause;

    /// <summary>
    /// Kept in step with m_next_visual_name by SetNextAnimation whenever data is loaded.
    /// </summary>
    public int m_next_visual_id;
    public string m_next_visual_name = string.Empty;

    bool m_isNGUI_back;
    public bool m_isNGUI;
    public Color m_Color_back = Color.white;
    public Color m_Color_Ngui_back = Color.white;
    /// <summary>
    /// m_Color and m_Color_Ngui are multiplied into every layer's tick color; when both are white
    /// the tick color is used unchanged. A change to either forces a full mesh rebuild through the
    /// _back copies.
    /// </summary>
    public Color m_Color = Color.white;
    public Color m_Color_Ngui = Color.white;

    /// <summary>
    /// Stored by SetDepth and forwarded to the AF_NGUI component's depth when one exists.
    /// </summary>
    int m_depthNGUI;

    /// <summary>
    /// Inverted and passed as the last argument of MiddleTick while interpolating between linked
    /// ticks.
    /// </summary>
    [HideInInspector]
    public bool _notMiddleCal = true;

    /// <summary>
    /// Playback position in seconds, kept in [0, MAX_FRAME / FPS) by Update and SetTime; the drawn
    /// frame is FPS * m_dt.
    /// </summary>
    float m_dt;


    AF_SPRITE_DATA.ANIMATION m_nowAnimation;
    /// <summary>
    /// While true, the next GetList_Render rebuilds the whole mesh, including triangles and UVs,
    /// and then clears it.
    /// </summary>
    bool m_isMeshReset = true;
    bool m_isTextureReset = true;
    public string m_mesh_name = string.Empty;
    string m_mesh_name_back = string.Empty;
    /// <summary>
    /// Ids and names copied from the data on each load; their first entries are the fallback when a
    /// requested animation is missing.
    /// </summary>
    List<int> aniIds = new List<int>();
    List<string> aniNames = new List<string>();



    /// <summary>
    /// Layer indices of slot and event layers whose tick was not empty in the most recent
    /// GetList_Render pass.
    /// </summary>
    List<int> m_NowSlots = new List<int>();
    List<int> m_NowEvents = new List<int>();

    public string m_path_spb = string.Empty;
    public string m_path_png = string.Empty;
    /// <summary>
    /// Maps an image module index to another one; applied to type-1 layers before the module
    /// lookup.
    /// </summary>
    public Dictionary<int, int> m_Replace_Module = new Dictionary<int, int>();

    ~AF_SPRITE_ANI()
    {
    }

    #region API

    /// <summary>
    /// Restarts time and unpauses, then applies the id and draws once without advancing time.
    /// Passing the current id only restarts playback, since no change is detected.
    /// </summary>
    public void SetAnimation(int _id)
    {
        Init();
        m_visual_id = _id;
        Rendering(false);
    }

    /// <summary>
    /// Same as the id overload but by name; an unknown name falls back to the first name in the
    /// data.
    /// </summary>
    public void SetAnimation(string _name)
    {
        Init();
        m_visual_name = _name;
        Rendering(false);
    }

    public int GetAnimationID()
    {
        return m_visual_id;
    }

    public string GetAnimationName()
    {
        return m_visual_name;
    }


    /// <summary>
    /// Also fills the matching name when data is loaded, so the id must exist there.
    /// </summary>
    public void SetNextAnimation(int _id)
    {
        m_next_visual_id = _id;
        if (m_ResData != null)
            m_next_visual_name = m_ResData.animations_id[_id].DESC;
    }

    public void SetNextAnimation(string _name)
    {
        m_next_visual_name = _name;
        if (m_ResData != null)
            m_next_visual_id = m_ResData.animations_name[_name].ID;
    }

    public int GetNextAnimationID()
    {
        return m_next_visual_id;
    }

    public string GetNextAnimationName()
    {
        return m_next_visual_name;
    }

    /// <summary>
    /// Returns the live list that each load refills, not a copy.
    /// </summary>
    public List<int> Get_AniIDs()
    {
        return aniIds;
    }

    public List<string> Get_AniNAMEs()
    {
        return aniNames;
    }

    /// <summary>
    /// Searches event layers recorded in the last GetList_Render pass for one whose MODULE_INDEX
    /// equals _slot_id, the full index including its leading type digit. It hands back that layer's
    /// current RateTick and returns false when nothing matched.
    /// </summary>
    public bool Get_EventPos(int _slot_id, ref AF_SPRITE_DATA.TICK _tick)
    {
        foreach (int _layer_slot_id in m_NowEvents)
        {
            if (m_nowAnimation.LAYER_ARRAY[_layer_slot_id].MODULE_INDEX == _slot_id)
            {
                _tick = m_nowAnimation.LAYER_ARRAY[_layer_slot_id].RateTick;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Same search over slot layers, returning the first match's position.
    /// </summary>
    public bool Get_SlotPos(int _slot_id, ref Vector2 _Pos)
    {
        foreach (int _layer_slot_id in m_NowSlots)
        {
            if (m_nowAnimation.LAYER_ARRAY[_layer_slot_id].MODULE_INDEX == _slot_id)
            {
                _Pos = m_nowAnimation.LAYER_ARRAY[_layer_slot_id].RateTick.POS;
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Collects the positions of every matching slot layer; the list is empty when none match.
    /// </summary>
    public List<Vector2> Get_SlotPos(int _slot_id)
    {
        List<Vector2> _list = new List<Vector2>();
        foreach (int _layer_slot_id in m_NowSlots)
        {
            if (m_nowAnimation.LAYER_ARRAY[_layer_slot_id].MODULE_INDEX == _slot_id)
            {
                _list.Add(m_nowAnimation.LAYER_ARRAY[_layer_slot_id].RateTick.POS);
            }
        }
        return _list;
    }

    /// <summary>
    /// m_mesh_name must be set before LoadSprite, which returns at once when m_mesh_name equals its
    /// _back copy.
    /// </summary>
    public void SetSprite(string _path)
    {
        m_mesh_name = _path;
        LoadSprite(m_mesh_name);
    }
    #endregion

    #region UNITY INIT

    MeshFilter meshFilderObj;
    Renderer rendererObj;

    /// <summary>
    /// Clears pause and playback time and refreshes the cached components; runs before any new
    /// sprite or animation is applied.
    /// </summary>
    void Init()
    {
        m_isPause = false;
        m_dt = 0;
        meshFilderObj = GetComponent<MeshFilter>();
        rendererObj = GetComponent<Renderer>();
    }

    /// <summary>
    /// Syncs the NGUI component to the serialized flag and draws once; Rendering(true) also
    /// advances time by Time.deltaTime.
    /// </summary>
    public void Awake()
    {
        meshFilderObj = GetComponent<MeshFilter>();
        rendererObj = GetComponent<Renderer>();
        m_isNGUI_back = m_isNGUI;
        SetNgui(m_isNGUI);
        Rendering(true);
    }

    public void Update()
    {
        Rendering();
    }

    #endregion

    #region 메인 랜더링

    /// <summary>
    /// Changes are applied in a fixed order. The sprite file goes first, so the lookups after it
    /// use the new data. The name goes before the id, and SetVisual also updates the id's back
    /// copy, so a name change wins when both changed.
    /// </summary>
    void Rendering(bool isDelta = true)
    {
        if (m_mesh_name_back != m_mesh_name)
            LoadSprite(m_mesh_name);
        if (m_isNGUI_back != m_isNGUI)
            SetNgui(m_isNGUI);
        if (m_visual_name_back != m_visual_name)
            SetVisual(m_visual_name);
        if (m_visual_id_back != m_visual_id)
            SetVisualID(m_visual_id);

        if (m_ResData == null) return;

        // A tint change triggers a full rebuild on this pass instead of a color diff.
        if (m_Color_back != m_Color || m_Color_Ngui_back != m_Color_Ngui)
        {
            m_Color_back = m_Color;
            m_Color_Ngui_back = m_Color_Ngui;
            m_isMeshReset = true;
        }

        GetList_Render();

        // Time advances after drawing, so this pass shows the frame for the time before the delta.
        if (isDelta && m_isAutoUpdate && !m_isPause)
            Update(Time.deltaTime);
    }

    /// <summary>
    /// Creates a default material only when none is assigned: Unlit/Transparent Colored for NGUI,
    /// Mobile/Particles/Alpha Blended otherwise.
    /// </summary>
    public Shader GetShader()
    {
        if (rendererObj.sharedMaterial == null)
            rendererObj.sharedMaterial = new Material(Shader.Find(m_isNGUI ? "Unlit/Transparent Colored" : "Mobile/Particles/Alpha Blended"));

        return rendererObj.sharedMaterial.shader;
    }

    /// <summary>
    /// Changes the shader of the shared material in place; that may be the data's m_material, so
    /// other renderers using it change as well.
    /// </summary>
    public void SetShader(string _find = "Mobile/Particles/Alpha Blended")
    {
        rendererObj.sharedMaterial.shader = Shader.Find(_find);
    }

    /// <summary>
    /// Returns at once unless m_mesh_name differs from its _back copy; the parameter itself is not
    /// compared. An empty path clears both mesh and data.
    /// </summary>
    public void LoadSprite(string _filePath)
    {
        if (m_mesh_name_back == m_mesh_name)
            return;

        Init();

        if (string.IsNullOrEmpty(_filePath))
        {
            meshFilderObj.mesh = null;
            m_ResData = null;
            m_mesh_name_back = m_mesh_name;
            return;
        }
        meshFilderObj.mesh = null;

        m_ResData = AF_STM.I.GetResource_Sprite(this, _filePath);

        // Under NGUI each component gets its own material. Otherwise the data's material is reused
        // when its shader name matches the current one, and a new material is made when it does
        // not.
        if (m_isNGUI)
        {
            rendererObj.sharedMaterial = new Material(GetShader());
        }
        else if (m_ResData != null)
        {
            if (m_ResData.m_material == null)
            {
                m_ResData.m_material = new Material(GetShader());
            }
            if (rendererObj.sharedMaterial == null)
            {
                rendererObj.sharedMaterial = new Material(Shader.Find("Mobile/Particles/Alpha Blended"));
            }

            if (rendererObj.sharedMaterial.shader.name == m_ResData.m_material.shader.name)
            {
                rendererObj.sharedMaterial = m_ResData.m_material;
            }
            else
            {
                rendererObj.sharedMaterial = new Material(GetShader());
            }

        }

        if (m_ResData != null)
        {
            // The texture is looked up beside the data file: for "fx/a/b.spb" with img_Name
            // "b.png" the path is "fx/a/b.png". With no '/', LastIndexOf gives -1 and only
            // img_Name is used.
            string _png_Find = _filePath.Substring(0, _filePath.LastIndexOf('/') + 1) + m_ResData.img_Name;
            m_ResTexture = AF_STM.I.GetResource_Texture(this, _png_Find);

            m_isTextureReset = true;
            aniIds.Clear();
            aniNames.Clear();
            foreach (int id in m_ResData.animations_id.Keys)
                aniIds.Add(id);
            foreach (string name in m_ResData.animations_name.Keys)
                aniNames.Add(name);


            // A set name takes priority; otherwise id 0 counts as unset and is replaced by the
            // first id in the data.
            if (!string.IsNullOrEmpty(m_visual_name))
            {
                SetVisual(m_visual_name);
            }
            else
            {
                if (m_visual_id == 0)
                    m_visual_id = aniIds[0];
                SetVisualID(m_visual_id);
            }
        }
        else
        {
            Debug.LogError("제네시스 바이너리 빌드 파일이 없음 : " + _filePath);
        }

        // The _back copy is updated even after a failed load, so Rendering does not retry the same
        // path on every frame.
        m_mesh_name_back = m_mesh_name;
    }

    public bool IsEmpty()
    {
        return m_ResData == null;
    }

    /// <summary>
    /// Loads the sprite first when no data is present; clearing the _back copy forces LoadSprite
    /// past its early return. An unknown id falls back to the first id, and any exception returns
    /// false. On success the name, id and both back copies follow the chosen animation. A full
    /// rebuild is requested and the diff caches are emptied, so the next pass uploads everything.
    /// </summary>
    bool SetVisualID(int id)
    {
        var _script_NGUI = transform.GetComponent<AF_NGUI>();
        if (_script_NGUI != null)
        {
            _script_NGUI.__Last_renderQueue = -1;
        }

        try
        {
            if (m_ResData == null)
            {
                m_mesh_name_back = string.Empty;
                LoadSprite(m_mesh_name);
            }

            if (m_ResData == null)
            {
                Debug.LogError("제네시스 바이너리 빌드 파일이 없음 : " + m_mesh_name);
                return false;
            }


            if (!m_ResData.animations_id.ContainsKey(id))
                id = aniIds[0];
            m_nowAnimation = m_ResData.animations_id[id];
        }
        catch
        {
            return false;
        }

        m_visual_name_back = m_visual_name = m_nowAnimation.DESC;
        m_visual_id_back = m_visual_id = m_nowAnimation.ID;

        m_isMeshReset = true;

        _oldVector.Clear();
        _oldColor.Clear();

        return true;

    }

    /// <summary>
    /// Name-based twin of SetVisualID; an unknown name falls back to the first name in the data.
    /// </summary>
    bool SetVisual(string name)
    {
        var _script_NGUI = transform.GetComponent<AF_NGUI>();
        if (_script_NGUI != null)
        {
            _script_NGUI.__Last_renderQueue = -1;
        }

        try
        {
            if (m_ResData == null)
            {
                m_mesh_name_back = string.Empty;
                LoadSprite(m_mesh_name);
            }

            if (m_ResData == null)
            {
                Debug.LogError("제네시스 바이너리 빌드 파일이 없음 : " + m_mesh_name);
                return false;
            }

            if (!m_ResData.animations_name.ContainsKey(name))
                name = aniNames[0];
            m_nowAnimation = m_ResData.animations_name[name];
        }
        catch
        {
            return false;
        }

        m_visual_name_back = m_visual_name = m_nowAnimation.DESC;
        m_visual_id_back = m_visual_id = m_nowAnimation.ID;

        m_isMeshReset = true;

        _oldVector.Clear();
        _oldColor.Clear();

        return true;

    }


    /// <summary>
    /// The depth is stored even without an AF_NGUI component; only an existing one receives it.
    /// </summary>
    public void SetDepth(int _depth)
    {
        m_depthNGUI = _depth;
        var _ngui = GetComponent<AF_NGUI>();
        if (_ngui != null)
        {
            _ngui.depth = m_depthNGUI;
        }
    }

    /// <summary>
    /// Turning an enabled AF_NGUI off and on makes Unity run its OnDisable and OnEnable again.
    /// Destroy cannot be used in edit mode, so DestroyImmediate is used there.
    /// </summary>
    void SetNgui(bool isNgui)
    {
        var _ngui = GetComponent<AF_NGUI>();

        if (isNgui)
        {
            if (_ngui != null)
            {
                if (_ngui.enabled)
                {
                    _ngui.enabled = false;
                    _ngui.enabled = true;
                }
            }
            else
            {
                gameObject.AddComponent<AF_NGUI>();
            }
        }
        else
        {
            if (Application.isPlaying)
                Destroy(_ngui);
            else
                DestroyImmediate(_ngui);
        }

        m_isNGUI_back = m_isNGUI = isNgui;
    }


    public Texture GetTexture()
    {
        return m_ResTexture;
    }

    /// <summary>
    /// Converts a frame number to seconds: frame 15 at 30 FPS sets m_dt to 0.5. Emptying the diff
    /// caches makes the next pass upload vertices and colors.
    /// </summary>
    public void SetFrame(float frame)
    {
        if (m_dt == frame / m_nowAnimation.FPS)
            return;
        _oldVector.Clear();
        _oldColor.Clear();
        m_dt = frame / m_nowAnimation.FPS;
    }

    /// <summary>
    /// Truncates: at 30 FPS and m_dt 0.49 this gives 14.7, so frame 14.
    /// </summary>
    public int GetFrameNum()
    {
        return (int)(m_nowAnimation.FPS * m_dt);
    }

    public float GetFrameFloat()
    {
        return m_nowAnimation.FPS * m_dt;
    }

    public int GetFps()
    {
        return m_nowAnimation.FPS;
    }

    /// <summary>
    /// Writes into the animation object held by m_ResData, so the change remains when that
    /// animation is selected again.
    /// </summary>
    public void SetFps(int _fps)
    {
        m_nowAnimation.FPS = _fps;
    }

    public int GetMaxFrame()
    {
        return m_nowAnimation.MAX_FRAME;
    }

    /// <summary>
    /// Wraps any time into [0, duration). With 30 frames at 15 FPS the duration is 2 s, and
    /// SetTime(-0.5) gives -0.5 % 2 = -0.5, which becomes 1.5.
    /// </summary>
    public bool SetTime(float dt)
    {
        float durTime = (float)m_nowAnimation.MAX_FRAME / m_nowAnimation.FPS;
        m_dt = (dt) % durTime;

        if (m_dt < 0.0f)
            m_dt += durTime;
        return true;
    }

    public float GetTime()
    {
        return m_dt;
    }

    public float GetMaxTime()
    {
        return (float)m_nowAnimation.MAX_FRAME / m_nowAnimation.FPS;
    }

    /// <summary>
    /// Returns false when time did not move: paused, no animation, or the end reached with
    /// auto-next or without looping. An FPS of 0 returns true without moving, which also avoids the
    /// division below.
    /// </summary>
    public bool Update(float dt)
    {
        if (m_isPause)
        {
            return false;
        }

        if (m_nowAnimation == null)
            return false;
        if (m_nowAnimation.FPS == 0)
        {
            return true;
        }
        float durTime = (float)m_nowAnimation.MAX_FRAME / m_nowAnimation.FPS;
        // Acts only on the step that crosses the end. With 30 frames at 30 FPS (1 s), m_dt 0.98
        // plus dt 0.05 crosses, and when looping m_dt becomes 1.03 % 1 = 0.03.
        if (m_dt < durTime && m_dt + dt >= durTime)
        {
            // SetAnimation resets m_dt to 0, so the callback receives the new animation's name. If
            // the next id is not in the data, the flag is still cleared and the next step loops or
            // pauses as usual.
            if (Application.isPlaying && m_isNextAuto)
            {
                if (Get_AniIDs().Contains(m_next_visual_id))
                {
                    SetAnimation(m_next_visual_id);
                }
                m_isNextAuto = false;
                if (m_onAnimationLastFrame != null)
                {
                    m_onAnimationLastFrame(m_visual_name);
                }
                return false;
            }
            else if (!m_isLoop)
            {
                // m_dt is not advanced, so playback stays just short of the end.
                m_isPause = true;
                if (m_onAnimationLastFrame != null)
                {
                    m_onAnimationLastFrame(m_visual_name);
                }
                return false;
            }

            if (m_onAnimationLastFrame != null)
            {
                m_onAnimationLastFrame(m_visual_name);
            }
        }
        m_dt += dt;
        m_dt %= durTime;

        return true;
    }


    /// <summary>
    /// Called with the current animation name each time the end of the animation is reached.
    /// </summary>
    public System.Action<string> m_onAnimationLastFrame;

    /// <summary>
    /// Draws the frame for the current time, FPS * m_dt, or frame 0 when no animation is selected.
    /// </summary>
    public void GetList_Render()
    {
        GetList_Render(m_nowAnimation == null ? 0 : m_nowAnimation.FPS * m_dt);
    }

    public void GetList_Render(int KeyNum)
    {
        GetList_Render((float)KeyNum);
    }

    /// <summary>
    /// Truncates toward zero at four decimals after nudging the value 0.00001 away from zero. A
    /// frame of about 2.99999 becomes 3, and a later (int) cast does not drop it to 2.
    /// </summary>
    public float FLOAT(float Num)
    {
        return (long)((Num + (Num < 0f ? -.00001 : .00001)) * 10000d) / 10000f;
    }

    /// <summary>
    /// Builds the mesh for a possibly fractional frame. Layers are sorted by MODULE_INDEX / 10000:
    /// 1 draws an image module, 2 records an event layer, 3 records a slot layer, and other values
    /// add nothing. Every image layer adds four vertices, or eight with IS_TWIST, even when its
    /// tick is empty. This keeps the vertex layout the same from pass to pass, so the triangles
    /// written during a full rebuild stay valid.
    /// </summary>
    public void GetList_Render(float KeyNum)
    {

        if (m_ResData == null)
            return;


        // Any exception while assigning, such as one from a missing material, ends the pass
        // without drawing.
        if (m_isTextureReset || rendererObj.sharedMaterial.mainTexture == null)
        {
            try
            {
                rendererObj.sharedMaterial.mainTexture = GetTexture();
            }
            catch
            {
                return;
            }
            m_isTextureReset = false;
        }


        if (m_nowAnimation == null)
            return;

        bool middleCal = !_notMiddleCal;

        bool UV_IS_RESET = false;

        // Wraps the frame into the animation: with MAX_FRAME 30, frame 31.5 becomes 1.5.
        KeyNum = m_nowAnimation.MAX_FRAME == 0 ? 0 : KeyNum % m_nowAnimation.MAX_FRAME;
        float KeyNumFlo = KeyNum;

        _color.r = _color.g = _color.b = 255;
        _color.a = 0;

        _vertices.Clear();
        _colors.Clear();
        _triangles.Clear();
        _uv.Clear();
        m_NowSlots.Clear();
        m_NowEvents.Clear();




        // Per-layer steps from Check_FrameAni start over on a full rebuild and grow with zeros as
        // layers are visited.
        if (m_isMeshReset)
        {
            _last_Module_ids = new List<int>();
        }

        for (int l = 0; l < m_nowAnimation.LAYER_ARRAY.Length; l++)
        {
            if (_last_Module_ids.Count <= l)
                _last_Module_ids.Add(0);
            int k = 0;
            // The layer's RateTick is prepared with SetInit and filled by MiddleTick; Get_EventPos
            // and Get_SlotPos later read this same object.
            AF_SPRITE_DATA.TICK rateTick = m_nowAnimation.LAYER_ARRAY[l].RateTick;
            rateTick.SetInit();
            AF_SPRITE_DATA.MODULE module = null;
            int index = m_nowAnimation.LAYER_ARRAY[l].MODULE_INDEX;


            if (m_nowAnimation.LAYER_ARRAY[l].TICK_ARRAY == null)
                continue;

            // Only image layers look up a module, after any replacement from m_Replace_Module; a
            // missing module skips the layer entirely.
            if (index / 10000 == 1)
            {
                if (m_Replace_Module.ContainsKey(index))
                    index = m_Replace_Module[index];

                if (!m_ResData.module_list.ContainsKey(index))
                    continue;
                module = m_ResData.module_list[index];
            }

            // Ticks are walked in order and the walk stops at the first tick past the frame, so
            // ticks must be sorted by FRAME. The frame is interpolated only when a tick links to a
            // next tick lying beyond it.
            for (k = 0; k < m_nowAnimation.LAYER_ARRAY[l].TICK_ARRAY.Length; k++)
            {
                AF_SPRITE_DATA.TICK tempTick = m_nowAnimation.LAYER_ARRAY[l].TICK_ARRAY[k];

                if (tempTick.FRAME > KeyNumFlo)
                    break;

                float OverFrame = 0;
                if (tempTick.LINKNEXT && k + 1 < m_nowAnimation.LAYER_ARRAY[l].TICK_ARRAY.Length)
                {
                    OverFrame = m_nowAnimation.LAYER_ARRAY[l].TICK_ARRAY[k + 1].FRAME - tempTick.FRAME;
                }
                if (OverFrame > 0 && m_nowAnimation.LAYER_ARRAY[l].TICK_ARRAY[k + 1].FRAME > KeyNumFlo)
                {
                    rateTick.MiddleTick(tempTick, m_nowAnimation.LAYER_ARRAY[l].TICK_ARRAY[k + 1], KeyNumFlo, middleCal);
                    if (index / 10000 == 1)
                    {
                        // The frames elapsed since this tick began choose a step of a frame
                        // animation. A changed step for this layer means the UVs must be uploaded
                        // again.
                        int v = Check_FrameAni(ref module, rateTick, index, (int)FLOAT(KeyNumFlo) - tempTick.FRAME);
                        if (_last_Module_ids[l] != v)
                        {
                            UV_IS_RESET = true;
                            _last_Module_ids[l] = v;
                        }
                    }

                    break;
                }
            }

            switch (index / 10000)
            {
                case 1:
                    if (!rateTick.isEmpty)
                    {

                        _zp.x = rateTick.POS.x;
                        _zp.y = rateTick.POS.y;

                        __matrix.SetMatrix(rateTick.SCALE.x, rateTick.SCALE.y, rateTick.ROT, rateTick.FLIP_X, rateTick.FLIP_Y);

                        // Corners are placed relative to the module pivot (CX, CY), with y flipped
                        // to point up, plus the tick's per-corner offsets. A module with L 10, R
                        // 30, T 0, B 20, pivot (10, 10) and no offsets gives (-10, 10), (10, 10),
                        // (-10, -10) and (10, -10).
                        _p0.x = module.L - module.L - module.CX + rateTick.LT.x;
                        _p0.y = -(module.T - module.T - module.CY - rateTick.LT.y);
                        _p1.x = module.R - module.L - module.CX + rateTick.RT.x;
                        _p1.y = -(module.T - module.T - module.CY - rateTick.RT.y);
                        _p2.x = module.L - module.L - module.CX + rateTick.LB.x;
                        _p2.y = -(module.B - module.T - module.CY - rateTick.LB.y);
                        _p3.x = module.R - module.L - module.CX + rateTick.RB.x;
                        _p3.y = -(module.B - module.T - module.CY - rateTick.RB.y);

                        _p0 = __matrix.Translate(_zp, _p0);
                        _p1 = __matrix.Translate(_zp, _p1);
                        _p2 = __matrix.Translate(_zp, _p2);
                        _p3 = __matrix.Translate(_zp, _p3);

                        // A twisted layer is split into four triangles around the quad's center,
                        // in the vertex order p2, p0, center, p1, p2, center, p3, p1. A plain quad
                        // keeps p0 to p3.
                        if (m_nowAnimation.LAYER_ARRAY[l].IS_TWIST)
                        {
                            _zp.x = (_p0.x + _p1.x + _p2.x + _p3.x) / 4;
                            _zp.y = (_p0.y + _p1.y + _p2.y + _p3.y) / 4;
                            _vertices.Add(_p2);
                            _vertices.Add(_p0);
                            _vertices.Add(_zp);

                            _vertices.Add(_p1);
                            _vertices.Add(_p2);
                            _vertices.Add(_zp);

                            _vertices.Add(_p3);
                            _vertices.Add(_p1);
                        }
                        else
                        {
                            _vertices.Add(_p0);
                            _vertices.Add(_p1);
                            _vertices.Add(_p2);

                            _vertices.Add(_p3);
                        }
                    }
                    else
                    {
                        // Empty ticks still add placeholder vertices to keep the layout. During a
                        // full rebuild they are spread by 0.001 instead of collapsing to one
                        // point, and their color is fully transparent.
                        float _min = m_isMeshReset ? 0.001f : 0f;

                        if (m_nowAnimation.LAYER_ARRAY[l].IS_TWIST)
                        {
                            _p0.x = -_min;
                            _p0.y = _min;
                            _p1.x = _min;
                            _p1.y = _min;
                            _p2.x = -_min;
                            _p2.y = -_min;
                            _p3.x = _min;
                            _p3.y = -_min;

                            _vertices.Add(_p2);
                            _vertices.Add(_p0);
                            _vertices.Add(Vector3.zero);

                            _vertices.Add(_p1);
                            _vertices.Add(_p2);
                            _vertices.Add(Vector3.zero);

                            _vertices.Add(_p3);
                            _vertices.Add(_p1);
                        }
                        else
                        {
                            _p0.x = 0f;
                            _p0.y = _min;
                            _p1.x = _min;
                            _p1.y = _min;
                            _p3.x = _min;
                            _p3.y = 0f;

                            _vertices.Add(_p0);
                            _vertices.Add(_p1);
                            _vertices.Add(Vector3.zero);

                            _vertices.Add(_p3);
                        }
                    }
                    // Tints are applied per channel on bytes and truncated: a tick alpha of 200
                    // with m_Color.a 0.5 and m_Color_Ngui.a 1 gives 100.
                    if (rateTick.isEmpty)
                    {
                        _color.a = _color.b = _color.g = _color.r = 0;
                    }
                    else if (this.m_Color == Color.white && m_Color_Ngui == Color.white)
                    {
                        _color = rateTick.COLOR;
                    }
                    else
                    {
                        _color.a = (byte)((float)rateTick.COLOR.a * this.m_Color.a * this.m_Color_Ngui.a);
                        _color.r = (byte)((float)rateTick.COLOR.r * this.m_Color.r * this.m_Color_Ngui.r);
                        _color.g = (byte)((float)rateTick.COLOR.g * this.m_Color.g * this.m_Color_Ngui.g);
                        _color.b = (byte)((float)rateTick.COLOR.b * this.m_Color.b * this.m_Color_Ngui.b);
                    }

                    if (m_nowAnimation.LAYER_ARRAY[l].IS_TWIST)
                    {
                        _colors.Add(_color);
                        _colors.Add(_color);
                        _colors.Add(_color);

                        _colors.Add(_color);
                        _colors.Add(_color);
                        _colors.Add(_color);

                        _colors.Add(_color);
                        _colors.Add(_color);
                    }
                    else
                    {
                        _colors.Add(_color);
                        _colors.Add(_color);
                        _colors.Add(_color);

                        _colors.Add(_color);
                    }

                    // UVs come from the module's pixel rectangle divided by the image size, with v
                    // flipped. They are rebuilt on full rebuilds and on every pass for frame
                    // animations, where the module can change.
                    if (m_isMeshReset
                        || m_nowAnimation.IS_FRAME_ANI
                        )
                    {
                        _p0.x = _p2.x = (module.L) / m_ResData.img_Width;
                        _p1.x = _p3.x = (module.R) / m_ResData.img_Width;
                        _p0.y = _p1.y = 1 - (module.T) / m_ResData.img_Height;
                        _p2.y = _p3.y = 1 - (module.B) / m_ResData.img_Height;

                        if (m_nowAnimation.LAYER_ARRAY[l].IS_TWIST)
                        {
                            // The center UV is the middle of the rectangle, matching the center
                            // vertex of the fan.
                            _zp = (_p0 + _p3) / 2f;
                            _uv.Add(_p2);
                            _uv.Add(_p0);
                            _uv.Add(_zp);

                            _uv.Add(_p1);
                            _uv.Add(_p2);
                            _uv.Add(_zp);

                            _uv.Add(_p3);
                            _uv.Add(_p1);
                        }
                        else
                        {
                            _uv.Add(_p0);
                            _uv.Add(_p1);
                            _uv.Add(_p2);

                            _uv.Add(_p3);
                        }
                    }

                    if (m_isMeshReset)
                    {
                        if (m_nowAnimation.LAYER_ARRAY[l].IS_TWIST)
                        {
                            // Base vertex for this layer: six indices correspond to four vertices
                            // in both layouts, since twisted layers add 12 indices and 8 vertices.
                            // After two plain quads, 12 / 6 * 4 = 8.
                            int adds = _triangles.Count / 6 * 4;
                            _triangles.Add(adds + 0);
                            _triangles.Add(adds + 1);
                            _triangles.Add(adds + 2);
                            _triangles.Add(adds + 2);
                            _triangles.Add(adds + 1);
                            _triangles.Add(adds + 3);
                            _triangles.Add(adds + 4);
                            _triangles.Add(adds + 5);
                            _triangles.Add(adds + 6);
                            _triangles.Add(adds + 6);
                            _triangles.Add(adds + 5);
                            _triangles.Add(adds + 7);
                        }
                        else
                        {
                            int adds = _triangles.Count / 6 * 4;
                            _triangles.Add(adds + 0);
                            _triangles.Add(adds + 1);
                            _triangles.Add(adds + 2);
                            _triangles.Add(adds + 2);
                            _triangles.Add(adds + 1);
                            _triangles.Add(adds + 3);
                        }
                    }
                    break;
                case 2:
                    if (!rateTick.isEmpty)
                        m_NowEvents.Add(l);
                    break;
                case 3:
                    if (!rateTick.isEmpty)
                        m_NowSlots.Add(l);
                    break;
            }
        }


        Mesh mesh = meshFilderObj.sharedMesh;
        if (mesh == null)
        {
            mesh = new Mesh();
        }

        if (m_isMeshReset)
            mesh.Clear();

        bool IS_RESET = false;

        // A full rebuild uploads and assigns everything, then returns without filling the diff
        // caches. The next pass therefore uploads vertices and colors again unless the caches
        // happen to match.
        if (m_isMeshReset)
        {
            mesh.SetVertices(_vertices);

            mesh.SetColors(_colors);

            mesh.SetUVs(0, _uv);
            mesh.triangles = _triangles.ToArray();
            mesh.name = "Plane";
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            meshFilderObj.mesh = mesh;

            m_isMeshReset = false;
            return;
        }

        // Otherwise vertices, and below them colors, are uploaded only when the count or any
        // element differs from the copy kept at the last upload.
        if (_vertices.Count == _oldVector.Count)
        {
            for (int i = 0; i < _vertices.Count; i++)
            {
                if (_vertices[i] != _oldVector[i])
                {
                    IS_RESET = true;
                    break;
                }
            }
        }
        else IS_RESET = true;

        if (IS_RESET)
        {
            _oldVector.Clear();
            _oldVector.InsertRange(0, _vertices);
            mesh.SetVertices(_vertices);
            IS_RESET = false;
        }


        if (_colors.Count == _oldColor.Count)
        {
            for (int i = 0; i < _colors.Count; i++)
                if (_colors[i].a != _oldColor[i].a
                    || _colors[i].r != _oldColor[i].r
                    || _colors[i].g != _oldColor[i].g
                    || _colors[i].b != _oldColor[i].b
                    )
                {
                    IS_RESET = true;
                    break;
                }
        }
        else IS_RESET = true;

        if (IS_RESET)
        {
            _oldColor.Clear();
            _oldColor.InsertRange(0, _colors);
            mesh.SetColors(_colors);
        }

        // UVs are uploaded again only when a frame animation changed the step of some layer.
        if (UV_IS_RESET)
        {
            mesh.SetUVs(0, _uv);
        }
    }

    #endregion


    #region 스크립팅


    /// <summary>
    /// Returns a new list of the script keys, or null when no data is loaded.
    /// </summary>
    public List<string> GetScript_List()
    {
        if (m_ResData == null)
            return null;
        return new List<string>(m_ResData.script_name.Keys);

    }
    /// <summary>
    /// Null when no data is loaded or the key is absent.
    /// </summary>
    public string GetScript(string _key)
    {
        if (m_ResData == null)
            return null;
        if (!m_ResData.script_name.ContainsKey(_key))
            return null;
        return m_ResData.script_name[_key];
    }
    #endregion





    #region 내부 함수
    /// <summary>
    /// 해당 틱의 시점에서 애니메이션으로 돌려주는 값을 체크하는 함수
    /// </summary>
    int Check_FrameAni(ref AF_SPRITE_DATA.MODULE _module, AF_SPRITE_DATA.TICK rateTick, int _id, int _overFrame)
    {
        // TagFRAME packs three decimal fields, so 1004002 gives type 1, length 4 and step 2. With
        // _overFrame 5, type 1 gives 5 / 2 % 4 = 2 and type 2 gives 3 - 2 = 1. Type 3 runs 0, 1,
        // 2, 3, 2, 1 over a period of max(2 * 4 - 2, 1) = 6. A zero field or a type outside 1 to 3
        // gives 0.
        if (rateTick == null)
            return 0;

        int a = rateTick.TagFRAME / 1000000, b = (rateTick.TagFRAME / 1000 % 1000), c = (rateTick.TagFRAME % 1000);
        // a : 애니메이션타입 , b : 애니메이션 총길이 , c : 애니메이션 틱마다 증가할 프레임 수
        int return_frame = 0;
        int set_def_frame = 0;

        if (a > 0 && b > 0 && c > 0)
        {
            switch (a)
            {
                case 1: // FRONT 타입 : 0번부터 b번까지 c프레임마다 진행
                    set_def_frame = _overFrame / c % b;
                    break;

                case 2: // BACK 타입 : b-1번부터 0번까지 c프레임마다 진행
                    set_def_frame = (b - 1) - (_overFrame / c % b);
                    break;

                case 3: // TOGGLE 타입 : 0번 ~ b번 ~ * 0번부터 (b*2-2)번까지 c프레임마다 진행
                    set_def_frame = (_overFrame / c % Math.Max((b * 2) - 2, 1));
                    if (set_def_frame >= b)
                        set_def_frame = (b * 2) - set_def_frame - 2;
                    break;
            }

            return_frame = set_def_frame;

            // For a step n above 0, _module becomes the n-th module after _id in module_array
            // order. It stays unchanged when _id is not in the array or the array ends first. The
            // step, not the module id, is returned for the caller's change check.
            if (return_frame > 0)
            {
                bool _isStartModule = false;
                foreach (int _module_id in m_ResData.module_array)
                {
                    if (_isStartModule)
                    {
                        return_frame--;
                        if (return_frame <= 0)
                        {
                            _module = m_ResData.module_list[_module_id];
                            break;
                        }
                    }
                    else if (_id == _module_id)
                        _isStartModule = true;
                }
            }

        }
        return set_def_frame;
    }
    #endregion


    /// <summary>
    /// Scratch buffers reused on every pass and cleared at the start of GetList_Render.
    /// </summary>
    List<Vector3> _vertices = new List<Vector3>();
    List<Vector2> _uv = new List<Vector2>();
    List<int> _triangles = new List<int>();
    List<Color32> _colors = new List<Color32>();
    SxMatrix __matrix = new SxMatrix();
    Vector2 _p0, _p1, _p2, _p3, _zp;
    Color32 _color = new Color32(255, 255, 255, 0);
    /// <summary>
    /// Data from the last diff upload; emptying these makes the next pass upload vertices and
    /// colors.
    /// </summary>
    List<Vector3> _oldVector = new List<Vector3>();
    List<Color32> _oldColor = new List<Color32>();
    /// <summary>
    /// Step last returned by Check_FrameAni, per layer index.
    /// </summary>
    List<int> _last_Module_ids = new List<int>();

    /// <summary>
    /// Requests a full rebuild, including triangles and UVs, on the next GetList_Render.
    /// </summary>
    public void ForceBuild()
    {
        m_isMeshReset = true;
    }
}







/// <summary>
/// Transforms points for one layer in this order: flip, scale, counterclockwise rotation, then an
/// offset by the layer position. SetMatrix must be called before Translate, and one instance is
/// reused for every layer.
/// </summary>
class SxMatrix
{
    public struct MATRIX_SET
    {
        public float sX; public float sY; public float Rot; public bool flip_X; public bool flip_Y;
    }

    float tempX;
    float tempY;
    float RCValue;
    float RSValue;

    MATRIX_SET m_matrixSet = new MATRIX_SET();

    public SxMatrix()
    {

    }

    /// <summary>
    /// Rotation arrives in degrees and is stored in radians.
    /// </summary>
    public void SetMatrix(float sX, float sY, float Rot, bool flip_X, bool flip_Y)
    {
        m_matrixSet.sX = sX;
        m_matrixSet.sY = sY;
        m_matrixSet.Rot = Rot * Mathf.PI / 180;
        m_matrixSet.flip_X = flip_X;
        m_matrixSet.flip_Y = flip_Y;
    }


    /// <summary>
    /// With scale 2, rotation 90 and no flip, point (1, 0) becomes (2, 0) and then about (0, 2)
    /// before the offset. Flipping comes before scaling, so it mirrors about the pivot. The z of
    /// pos passes through unchanged.
    /// </summary>
    public Vector3 Translate(Vector2 zero, Vector3 pos)
    {

        if (m_matrixSet.flip_X)
        {
            pos.x = -pos.x;
        }
        if (m_matrixSet.flip_Y)
        {
            pos.y = -pos.y;
        }




        pos.x *= m_matrixSet.sX;
        pos.y *= m_matrixSet.sY;

        tempX = pos.x;
        tempY = pos.y;
        RCValue = Mathf.Cos(m_matrixSet.Rot);
        RSValue = Mathf.Sin(m_matrixSet.Rot);

        pos.x = tempX * RCValue - tempY * RSValue;
        pos.y = tempX * RSValue + tempY * RCValue;

        pos.x += zero.x;
        pos.y += zero.y;







        return pos;

    }

}
