using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The tutorial's steps and the genesis sprite player, through the game's own classes.
public class TutorialAndSpriteTests
{
    [Fact]
    public void Tutorial_state_after_its_last_step_is_nothing()
    {
        var t = new GameObject("TutorialManager").AddComponent<TutorialManager>();
        t.fingerGuider = new GameObject("FingerGuide").AddComponent<GuiderController>();
        t.wrongGuider = new GameObject("WrongGuide").AddComponent<GuiderController>();
        t.StartTutorial();
        while (t.isTutorial) Assert.True(t.Act(t.GetCurrentState()));
        Assert.Equal(TutorialManager.TUTORIAL_STATE.NOTHING, t.GetCurrentState());
    }

    [Fact]
    public void Sprite_with_a_one_frame_toggle_tick_draws_its_frame()
    {
        var ani = NewAni();
        var data = new AF_SPRITE_DATA("none");
        data.module_list[10001] = new AF_SPRITE_DATA.MODULE { R = 8, B = 8 };
        data.module_array = new List<int> { 10001 };
        data.img_Width = data.img_Height = 8;
        var ticks = new[] { new AF_SPRITE_DATA.TICK { TagFRAME = 3001001, SCALE = Vector2.one }, new AF_SPRITE_DATA.TICK { FRAME = 4 } };
        data.animations_id[1] = new AF_SPRITE_DATA.ANIMATION { ID = 1, MAX_FRAME = 4, IS_FRAME_ANI = true,
            LAYER_ARRAY = new[] { new AF_SPRITE_DATA.LAYER { MODULE_INDEX = 10001, TICK_ARRAY = ticks } } };
        ani.m_ResData = data;
        ani.SetAnimation(1);
        Assert.Equal(4, ani.GetComponent<MeshFilter>().sharedMesh.vertices.Length);
    }

    [Fact]
    public void Sprite_path_set_empty_lets_the_sprite_go_once()
    {
        var ani = NewAni();
        ani.m_mesh_name = "eyecatch/eyecatch";
        ani.Update();
        Assert.False(ani.IsEmpty());
        ani.m_mesh_name = "";
        ani.Update();
        ani.m_isPause = true;
        ani.Update();
        Assert.True(ani.m_isPause && ani.IsEmpty());   // not reset again each frame
    }

    static AF_SPRITE_ANI NewAni()
    {
        var ani = new GameObject("Ani").AddComponent<AF_SPRITE_ANI>();
        ani.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Mobile/Particles/Alpha Blended"));
        return ani;
    }
}
