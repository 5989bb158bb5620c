/*
 * Caches parsed sprite data and Resources textures in a lazily created singleton, keyed by the
 * path up to its first dot, so repeated requests reuse one loaded object. Each getter writes its
 * key onto the requesting AF_SPRITE_ANI, and Resource_Remove uses those keys to evict both
 * entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class AF_STM
{
    private Dictionary<string, AF_SPRITE_DATA> Dic_Sprite = new Dictionary<string, AF_SPRITE_DATA>();

    private Dictionary<string, Texture> Dic_Texture = new Dictionary<string, Texture>();

    private static AF_STM instance;

    private AF_STM()

    {

    }

    public static AF_STM I

    {

        get

        {

            if (instance == null)

            {

                instance = new AF_STM();

            }

            return instance;

        }

    }

    public string PATH_SA_Path(string _filePath)

    {

        if (Application.platform == RuntimePlatform.Android)
        {
            return Application.streamingAssetsPath + "/" + _filePath;
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return "file://" + Application.streamingAssetsPath + "/" + _filePath;
        }

        return "file://" + Application.streamingAssetsPath + "/" + _filePath;
    }

    public void Resource_Clear()

    {

        this.Dic_Sprite.Clear();

        this.Dic_Texture.Clear();
    }

    public bool Resource_Remove(AF_SPRITE_ANI _obj)
    {

        bool removed = false;

        if (this.Dic_Texture.ContainsKey(_obj.m_path_png))
        {

            removed = true;

            this.Dic_Texture.Remove(_obj.m_path_png);

        }

        if (this.Dic_Sprite.ContainsKey(_obj.m_path_spb))
        {

            removed = true;

            this.Dic_Sprite.Remove(_obj.m_path_spb);

        }

        return removed;
    }

    /// <summary>
    /// "hero/idle.spb" becomes the key "hero/idle"; a dot in a folder name cuts the key earlier. A
    /// null cached entry is dropped and reloaded. Data with isEmpty returns null and is not cached,
    /// so the next call tries the load again.
    /// </summary>
    public AF_SPRITE_DATA GetResource_Sprite(AF_SPRITE_ANI _obj, string _filePath)
    {

        _filePath = _filePath.Split(new char[]
        {

            '.'

        })[0];
        _obj.m_path_spb = _filePath;
        if (this.Dic_Sprite.ContainsKey(_filePath))
        {

            if (this.Dic_Sprite[_filePath] == null)
            {

                this.Dic_Sprite.Remove(_filePath);

            }
            else

            {

                return this.Dic_Sprite[_filePath];

            }
        }

        AF_SPRITE_DATA spriteData = new AF_SPRITE_DATA(_filePath);

        if (spriteData.isEmpty)

        {
            return null;

        }
        this.Dic_Sprite.Add(_filePath, spriteData);

        return this.Dic_Sprite[_filePath];
    }

    public Texture GetResource_Texture(AF_SPRITE_ANI _obj, string _filePath)
    {

        _filePath = _filePath.Split(new char[]
        {

            '.'

        })[0];
        _obj.m_path_png = _filePath;
        // Unity reports destroyed textures as null, so such an entry is removed and loaded again.
        if (this.Dic_Texture.ContainsKey(_filePath))
        {

            if (this.Dic_Texture[_filePath] == null)
            {

                this.Dic_Texture.Remove(_filePath);

            }
            else

            {

                return this.Dic_Texture[_filePath];

            }
        }

        // A missing texture is cached as null, and the null check above replaces it on the next
        // request.
        Texture2D texture2D = Resources.Load("genesis/" + _filePath, typeof(Texture2D)) as Texture2D;

        this.Dic_Texture.Add(_filePath, texture2D);

        return this.Dic_Texture[_filePath];
    }
}
