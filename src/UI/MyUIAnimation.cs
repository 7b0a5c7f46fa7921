/*
 * Plays a frame animation on a UISprite by cycling through the atlas sprites whose names start
 * with mPrefix, in name order. RebuildSpriteList collects those names and each name's last number,
 * shows the first one and resets to index 0 with playback active. Update advances at mFPS only in
 * play mode. Plain mode steps one sprite per tick and wraps. With is_checking_stop it uses the
 * sprite numbers as tick thresholds, counts m_ani_times down per pass and fires animationOver.
 * Each sprite change refits the size through MyMakePixelPerfect.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[RequireComponent(typeof(UISprite))]
[ExecuteInEditMode]
public class MyUIAnimation : MonoBehaviour
{
    public delegate void AnimationOver();
    /// <summary>
    /// Assigning this field directly does not rebuild the list; namePrefix does.
    /// </summary>
    public string mPrefix = string.Empty;

    [HideInInspector]
    [SerializeField]
    private bool mLoop = true;

    private UISprite mSprite;

    /// <summary>
    /// Time gathered since the last step; each step subtracts one period so leftovers carry over.
    /// </summary>
    private float mDelta = 0f;
    private bool mActive = true;
    private int mIndex = 0;

    private BetterList<string> mSpriteNames = new BetterList<string>();

    public AnimationOver animationOver;

    /// <summary>
    /// Zero or less makes Update do nothing.
    /// </summary>
    public float mFPS = 30f;
    /// <summary>
    /// 1 keeps the sprite's native size; any other value goes to UiUtil.SetObjAdaptSpriteSize.
    /// </summary>
    public float m_sprite_size = 1f;
    /// <summary>
    /// Decremented at the end of each pass in is_checking_stop mode. While it stays above zero,
    /// playback continues regardless of loop.
    /// </summary>
    public int m_ani_times = 1;
    private Transform cur_tran = null;
    public bool is_checking_stop = false;
    /// <summary>
    /// Tick counter for checking mode, compared against the next sprite's number.
    /// </summary>
    private int cur_frame = 0;
    /// <summary>
    /// Last numbers parsed from the sprite names, sorted ascending, and read by the same index as
    /// mSpriteNames.
    /// </summary>
    private BetterList<int> sp_name_frames = new BetterList<int>();
    /// <summary>
    /// Read only at the first sprite of a pass in checking mode; m_run_interval is drawn between
    /// 0.8 and 1.2 times this value.
    /// </summary>
    public float m_interval_time = 0.0f;
    private float m_run_interval = 0.0f;

	/// <summary>
	/// When set, a rebuild shows the first frame and then hides the sprite until Update enables it.
	/// </summary>
	public bool m_need_disable_when_re_name = false;
   
    /// <summary>
    /// An empty list triggers a rebuild on every read.
    /// </summary>
    public int frames
    {
        get
        {
            if (mSpriteNames.size == 0)
            {
                RebuildSpriteList();
            }
            return mSpriteNames.size;
        }
    }

    public string namePrefix
    {
        get
        {
            return mPrefix;
        }
        set
        {
            // Rebuilds only on a real change, because a rebuild also restarts from the first
            // frame.
            if (mPrefix != value)
            {
                mPrefix = value;
                RebuildSpriteList();
            }
        }
    }

    public bool loop
    {
        get
        {
            return mLoop;
        }
        set
        {
            mLoop = value;
        }
    }

    public bool isPlaying
    {
        get
        {
            return mActive;
        }
    }

    void Start()
    {
        RebuildSpriteList();
    }

    void Update()
    {
        // ExecuteInEditMode runs Update in the editor too, but frames advance only in play mode
        // and only with more than one sprite.
        if (mActive && mSpriteNames.size > 1 && Application.isPlaying && this.mFPS > 0f)
        {
            this.mDelta += Time.deltaTime;
            float num = 1f / this.mFPS;
            // At most one step per Update. For example, at 30 fps the period is about 0.033; a
            // delta of 0.05 steps once and keeps about 0.017.
            if (num < this.mDelta)
            {
                if (is_checking_stop)
                {
                    // Start of a pass: show sprite 0 and load its number as the tick count.
                    if (mIndex == 0 && cur_frame == 0)
                    {
                        cur_frame = sp_name_frames[0];
                        if (mActive)
                        {
                            this.mSprite.spriteName = this.mSpriteNames[this.mIndex];
                            this.mSprite.enabled = true;

                            MyMakePixelPerfect();
                        }
                        if (m_interval_time != 0.0f)
                        {
                            if (this.mDelta < m_run_interval)
                            {
                                return;
                            }
                            if ((this.mIndex + 1) < this.mSpriteNames.size)
                            {
                                ++this.mIndex;
                            }
                            m_run_interval = UnityEngine.Random.Range(m_interval_time * 0.8f, m_interval_time * 1.2f);
                            this.mDelta = num;
                        }
                    }
                    // Last sprite reached: the pass ends and m_ani_times drops. animationOver
                    // fires and is cleared once the count reaches zero, and playback then
                    // continues only if loop is set.
                    if ((this.mIndex + 1) >= this.mSpriteNames.size)
                    {
                        mIndex = 0;
                        cur_frame = 0;
                        --m_ani_times;
                        if (m_ani_times <= 0 && animationOver != null)
                        {
                            animationOver();
                            animationOver = null;
                        }

                        if (m_ani_times > 0)
                        {
                            mActive = true;
                        }
                        else
                        {
                            mActive = loop;
                        }
                    }
                    else
                    {
                        // With sprite numbers 1, 3 and 6, the count starts at 1; the index moves
                        // to 1 when it reaches 3 and to 2 at 6.
                        if (++cur_frame >= sp_name_frames[(this.mIndex + 1)])
                        {
                            ++this.mIndex;
                        }
                    }
                }
                else
                {
                    // Plain mode: after the last sprite, wrap to 0 and keep playing only if loop
                    // is set.
                    this.mIndex++;
                    if (this.mIndex >= this.mSpriteNames.size)
                    {
                        this.mIndex = 0;
                        this.mActive = loop;
                    }
                }
                if (mActive)
                {
                    this.mSprite.spriteName = this.mSpriteNames[this.mIndex];
                    this.mSprite.enabled = true;
                    MyMakePixelPerfect();
                }
                // num is positive here because mFPS > 0 was checked, so one period is subtracted.
                this.mDelta = ((num > 0f) ? (this.mDelta - num) : 0f);
            }
        }
        else if (mActive && mSpriteNames.size == 1 && Application.isPlaying && this.mFPS > 0f)
        {
            // Single-sprite case: keep that sprite shown and sized on every Update while active.
            if (mActive)
            {
                if (mSprite.spriteName != this.mSpriteNames[0])
                    this.mSprite.spriteName = this.mSpriteNames[0];
            }
            this.mSprite.enabled = true;
            MyMakePixelPerfect();
        }
    }


    void MyMakePixelPerfect()
    {
        if (mSprite == null)
        {
            return;
        }
        // Exact compare: only 1.0 uses the native pixel size.
        if (m_sprite_size == 1.0f)
        {
            mSprite.MakePixelPerfect();
        }
        else
        {
            UiUtil.SetObjAdaptSpriteSize(cur_tran, m_sprite_size);
        }
    }

    void RebuildSpriteList()
    {
        if (cur_tran == null)
        {
            cur_tran = transform;
        }
        mActive = false;
        if (mSprite == null)
        {
            mSprite = GetComponent<UISprite>();
        }
        mSpriteNames.Clear();
        sp_name_frames.Clear();

        // Without an atlas both lists stay empty and nothing plays.
        if (mSprite != null && mSprite.atlas != null)
        {
            List<UISpriteData> sprites = mSprite.atlas.spriteList;
            int spriteNumber = 0;
            for (int i = 0, imax = sprites.Count; i < imax; ++i)
            {
                UISpriteData sprite = sprites[i];
                // An empty prefix matches no sprite.
                if (!string.IsNullOrEmpty(mPrefix) && sprite.name.StartsWith(mPrefix))
                {
                    mSpriteNames.Add(sprite.name);

                    List<string> num_list = new List<string>();
                    Util.SkipAndGetNumStr(sprite.name, ref num_list);
                    // Takes the last number group found in the name; a name whose last group does
                    // not parse adds no entry here.
                    if (int.TryParse(num_list[num_list.Count - 1], out spriteNumber))
                    {
                        sp_name_frames.Add(spriteNumber);
                    }
                }
            }
            // Sorted as strings, so a_10 comes before a_2 unless the numbers are zero-padded.
            mSpriteNames.Sort(string.Compare);
            sp_name_frames.Sort(SortFunc);

            if (mSpriteNames.size > 0 && mSprite != null)
            {
                mSprite.spriteName = mSpriteNames[0];
                MyMakePixelPerfect();
                if (m_need_disable_when_re_name)
                {
                    mSprite.enabled = false;
                }
            }
        }
        Reset();
    }

    /// <summary>
    /// Never returns 0, since equal values give 1; it only yields ascending order.
    /// </summary>
    private int SortFunc(int a, int b)
    {
        int result = ((a >= b) ? 1 : -1);
        return result;
    }

    /// <summary>
    /// 动画时间 
    /// </summary>
    /// <returns></returns>
    public float GetPlayOnceTime()
    {
        RebuildSpriteList();
        print("count" + mSpriteNames.size);
        // n sprites at mFPS give (n - 1) / mFPS, so 10 sprites at 30 give 0.3 seconds. The rebuild
        // first also restarts playback.
        return (float)((mSpriteNames.size - 1) * (1d / mFPS));
    }

    /// <summary>
    /// Unlike Reset, this shows the first sprite at once and refits its size.
    /// </summary>
    public void ResetToFirstSprite()
    {
        mActive = true;
        mIndex = 0;
        if (mSpriteNames.size > 0)
        {
            mSprite.spriteName = mSpriteNames[mIndex];
        }
        MyMakePixelPerfect();
    }

    public void Reset()
    {
        mActive = true;
        mIndex = 0;
    }
}
