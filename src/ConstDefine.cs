using UnityEngine;

public class ConstDefine {

    /// <summary>
    /// 场景加载动画播放时间
    /// </summary>
    public const float LOADING_TIME = 5;

    public const string SCENE_HOME = "Home";
    public const string SCENE_LOADING = "Loading";
    /// <summary>
    /// 滤镜场景
    /// </summary>
    public const string SCENE_TAKING_PHOTO_OF_BUILDIN_EFFECTS = "BuildInEffectScene";
    /// <summary>
    /// DIY滤镜场景
    /// </summary>
    public const string SCENE_TAKING_PHOTO_OF_DIY = "DIYEffectScene";
    /// <summary>
    /// 照片装饰场景
    /// </summary>
    public const string SCENE_PHOTO_DECORATION = "PhotoDecoration";

    /// <summary>
    /// 语音解说目录
    /// </summary>
    public const string VOICE_OVER_PATH = "Sounds/VoiceOver/";
    /// <summary>
    /// 首页Logo语音解说
    /// </summary>
    public const string VOICE_OVER_HOME_LOGO = "Sounds/VoiceOver/VO_Home_logo";
    /// <summary>
    /// 首页filter按钮语音解说
    /// </summary>
    public const string VOICE_OVER_HOME_FILTER_BTN = "Sounds/VoiceOver/VO_Home_1";
    /// <summary>
    /// 首页照片装饰按钮语音解说
    /// </summary>
    public const string VOICE_OVER_HOME_PHOTO_DECORATION = "Sounds/VoiceOver/VO_Home_2";
    /// <summary>
    /// 选择滤镜界面时的语音
    /// </summary>
    public const string VOICE_OVER_BUILD_IN = "Sounds/VoiceOver/Bt_1_";
    /// <summary>
    /// 选择滤镜界面点击滤镜时的语音
    /// </summary>
    public const string VOICE_OVER_BUILD_IN_ITEM_CLICK = "Sounds/VoiceOver/Bt_";
    /// <summary>
    /// DIY界面语音解说
    /// </summary>
    public const string VOICE_OVER_DIY = "Sounds/VoiceOver/DIY_1_";
    /// <summary>
    /// 点击DIY界面功能按钮的语音解说
    /// </summary>
    public const string VOICE_OVER_DIY_FUNC_CLICK = "Sounds/VoiceOver/DIY_";
    /// <summary>
    /// 照片装饰界面语音解说
    /// </summary>
    public const string VOICE_OVER_PHOTO_DECORATION = "Sounds/VoiceOver/PE_1_";
    /// <summary>
    /// 照片装饰界面点击功能按钮时的语音解说
    /// </summary>
    public const string VOICE_OVER_PHOTO_DECORATION_ITEM_CLICK = "Sounds/VoiceOver/PE_2_";

    /// <summary>
    /// 声音特效目录
    /// </summary>
    public const string SOUND_EFFECTS_PATH = "Sounds/SoundEffects/";
    /// <summary>
    /// 滤镜界面选择滤镜时的按钮按下的声音
    /// </summary>
    public const string SOUND_EFFECT_BUTTON_CLICK_2 = SOUND_EFFECTS_PATH + "Button Click 2";
    /// <summary>
    /// 滤镜界面选择滤镜时的背景音乐
    /// </summary>
    public const string SOUND_EFFECT_BUILD_IN_BG = SOUND_EFFECTS_PATH + "funny-loop";
    /// <summary>
    /// 功能选择手指点击的声音
    /// </summary>
    public const string SOUND_EFFECT_BTN_CLICK = SOUND_EFFECTS_PATH + "Button24";
    /// <summary>
    /// 弹出框打开时的声音
    /// </summary>
    public const string SOUND_EFFECT_SHOW = SOUND_EFFECTS_PATH + "pop_up_open";
    /// <summary>
    /// 弹出框关闭时的声音
    /// </summary>
    public const string SOUND_EFFECT_HIDE = SOUND_EFFECTS_PATH + "pop_up_close";
    /// <summary>
    /// 点击拍照按钮时的声音
    /// </summary>
    public const string SOUND_TAKE_PHOTO_BTN = SOUND_EFFECTS_PATH + "button_camera";
    /// <summary>
    /// 滚动栏滚动声音
    /// </summary>
    public const string SOUND_SCROLL_RECT = SOUND_EFFECTS_PATH + "Scroll 02";
    /// <summary>
    /// 太空声音
    /// </summary>
    public const string SOUND_DU_DU_DU = SOUND_EFFECTS_PATH + "electronic-warning-signal-with-pulsing-low-beep";
    /// <summary>
    /// 人脸识别成功时的声音
    /// </summary>
    public const string SOUND_RECOGNITION = SOUND_EFFECTS_PATH + "Magic Wand_mp3";
    /// <summary>
    /// 选择滤镜的动画中发出的声音
    /// </summary>
    public const string SOUND_ITEM_CLICK = SOUND_EFFECTS_PATH + "Bt_Click+粒子音效";
    /// <summary>
    /// DIY界面背景音乐
    /// </summary>
    public const string SOUND_DIY_BG = SOUND_EFFECTS_PATH + "Flying";
    /// <summary>
    /// DIY界面点击DIY方案类型时的音效
    /// </summary>
    public const string SOUND_EFFECT_DIY_FIRST_MENU = SOUND_EFFECTS_PATH + "Click";
    /// <summary>
    /// DIY界面点击具体DIY方案时的音效
    /// </summary>
    public const string SOUND_EFFECT_DIY_SECOND_MENU = SOUND_EFFECTS_PATH + "DIY_Click+粒子音效";
    /// <summary>
    /// 照片装饰界面点击具体照片装饰方案时的音效
    /// </summary>
    public const string SOUND_EFFECT_PHOTO_DECOTATION_SECOND_MENU = SOUND_EFFECTS_PATH + "PE_select";
    /// <summary>
    /// 点击滚动栏中各种项目按钮时的语音
    /// </summary>
    public const string SOUND_EFFECT_PAO_PAO = SOUND_EFFECTS_PATH + "Click+泡泡音效";
    /// <summary>
    /// 初始界面背景音乐
    /// </summary>
    public const string SOUND_EFFECT_HOME = SOUND_EFFECTS_PATH + "Magic Spell";
    /// <summary>
    /// 商城打开
    /// </summary>
    public const string SOUND_EFFECT_SHOPPING_OPEN = SOUND_EFFECTS_PATH + "shop_menu_open";
    /// <summary>
    /// 商城关闭
    /// </summary>
    public const string SOUND_EFFECT_SHOPPING_CLOSE = SOUND_EFFECTS_PATH + "shop_menu_close";
    /// <summary>
    /// 游戏开始时的声音
    /// </summary>
    public const string SOUND_EFFECT_HOME_PLAY_SHOW = SOUND_EFFECTS_PATH + "HomeShowPlayButton";
    /// <summary>
    /// 倒计时声音
    /// </summary>
    public const string SOUND_EFFECT_COUNT_DOWN = SOUND_EFFECTS_PATH + "Countdown_ok";

    /// <summary>
    /// 开/关面板弹窗时锁定点击事件时间
    /// </summary>
    public const float LOCK_SCREEN_TIME_SHOW_HIDE = 0.3f;
    /// <summary>
    /// 锁定倒计时拍照时的点击事件时间
    /// </summary>
    public const float LOCK_SCREEN_TIME_TAKE_PHOTO = 6.5f;

    /// <summary>
    /// Seconds before a strip scrolls back to the left once its items are shown.
    /// </summary>
    public const float SCROLL_DELAY_TIME = 1;
    /// <summary>
    /// 选择滤镜时的粒子特效
    /// </summary>
    public const string PARTICLE_ITEM_CLICK = "Particles/ItemClickedParticle";

    /// <summary>
    /// Store product identifiers for item packs and full unlock, one pair per store; they must
    /// match the ids registered in each store.
    /// </summary>
    public const string IAPID_ITEMS_AM = "com.pelmeren.amazon_candymirror.content";
    public const string IAPID_ALL_AM = "com.pelmeren.amazon_candymirror.unlockall";
    public const string IAPID_ITEMS_GP = "com.pelmeren.android_candymirror.content";
    public const string IAPID_ALL_GP = "com.pelmeren.android_candymirror.unlockall";
}
