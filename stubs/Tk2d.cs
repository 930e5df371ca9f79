// Stand-in for 2D Toolkit (tk2d), the sprite and button library: no art and no drawing here,
// a sprite is only its name and a text mesh only its text.
using UnityEngine;

public class tk2dSpriteDefinition
{
    public string name;
}

public class tk2dBaseSprite : MonoBehaviour
{
    public tk2dSpriteDefinition CurrentSprite = new tk2dSpriteDefinition();
    public bool FlipX;
    public void SetSprite(string spriteName) { CurrentSprite = new tk2dSpriteDefinition { name = spriteName }; }
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite { }

public class tk2dTextMesh : MonoBehaviour
{
    public string text = "";
}

public class tk2dSpriteAnimator : MonoBehaviour
{
    public void Play(string clipName) { Debug.Log("Animator " + name + ": play " + clipName); }
    public void Stop() { Debug.Log("Animator " + name + ": stop"); }
}

// A button: the scripts read only its name.
public class tk2dUIItem : MonoBehaviour { }
