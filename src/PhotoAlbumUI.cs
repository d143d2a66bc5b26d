/*
 * Shows up to four saved photos as slot buttons and passes the chosen one to selectedPhotoHandle.
 * Awake wires the back button and starts a coroutine that loads each file from GameData's list
 * into a sprite. It puts that sprite on a slot's image and records it in slotSprites under the
 * slot button's name. A slot click looks in that map. Back and a successful pick both play the
 * hide animation, then deactivate the object and set DragAndScale.usefull to true.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PhotoAlbumUI : MonoBehaviour
{
    /// <summary>
    /// Keyed by slot button name, for example "PhotoBox3"; only slots that received a loaded photo
    /// have an entry.
    /// </summary>
    private Dictionary<string, Sprite> slotSprites = new Dictionary<string, Sprite>();

    private Button backBtn = null;

    private Button photoSlot1Btn = null;
    private Button photoSlot2Btn = null;
    private Button photoSlot3Btn = null;
    private Button photoSlot4Btn = null;

    private Animator animator = null;

    /// <summary>
    /// Static, so it is shared by every album; when it is null, a pick still closes the album but
    /// passes the sprite nowhere.
    /// </summary>
    public static UnityAction<Sprite> selectedPhotoHandle = null;

    void Awake()
    {
        backBtn = transform.Find("BackButton").GetComponent<Button>();
        backBtn.onClick.AddListener(OnBackBtn);
        animator = GetComponent<Animator>();
        StartCoroutine(InitPhotoSlot());
    }

    private void OnBackBtn()
    {
        AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/Button Click 2", 1f, 0f);
        animator.SetTrigger("hide");
        // The 0.5-second delay gives the hide animation time to play before the object is
        // deactivated.
        ScheduleManager.Schedule(delegate ()
        {
            this.gameObject.SetActive(false);
            DragAndScale.usefull = true;
        }, 0.5f, false, 1f);
    }

    private IEnumerator InitPhotoSlot()
    {
        photoSlot1Btn = transform.Find("PhotoBox1").GetComponent<Button>();
        photoSlot2Btn = transform.Find("PhotoBox2").GetComponent<Button>();
        photoSlot3Btn = transform.Find("PhotoBox3").GetComponent<Button>();
        photoSlot4Btn = transform.Find("PhotoBox4").GetComponent<Button>();

        photoSlot1Btn.onClick.AddListener(OnSlot1Btn);
        photoSlot2Btn.onClick.AddListener(OnSlot2Btn);
        photoSlot3Btn.onClick.AddListener(OnSlot3Btn);
        photoSlot4Btn.onClick.AddListener(OnSlot4Btn);

        // Photos fill slots in list order and loading stops after the fourth, so a list of six
        // fills four slots and an empty list leaves every slot unset.
        List<string> allPhoto = GameData.instance.listAllPhoto();
        int idx = 1;
        foreach(string file in allPhoto)
        {
            WWW www = new WWW("file:///" + file);
            // Yielding the request waits until the file read finishes before the texture is taken.
            yield return www;
            // Each read of www.texture makes a new texture, so it is read once.
            Texture2D texture = www.texture;
            // The sprite spans the whole texture, with its pivot at the bottom-left corner.
            Sprite sp = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            www.Dispose();
            switch (idx)
            {
                case 1:
                    photoSlot1Btn.transform.Find("PhotoBox2").GetComponent<Image>().sprite = sp;
                    slotSprites[photoSlot1Btn.name] = sp;
                    break;
                case 2:
                    photoSlot2Btn.transform.Find("PhotoBox2").GetComponentInChildren<Image>().sprite = sp;
                    slotSprites[photoSlot2Btn.name] = sp;
                    break;
                case 3:
                    photoSlot3Btn.transform.Find("PhotoBox2").GetComponentInChildren<Image>().sprite = sp;
                    slotSprites[photoSlot3Btn.name] = sp;
                    break;
                case 4:
                    photoSlot4Btn.transform.Find("PhotoBox2").GetComponentInChildren<Image>().sprite = sp;
                    slotSprites[photoSlot4Btn.name] = sp;
                    break;
                default:
                    break;
            }
            ++idx;
            if(idx > 4)
            {
                break;
            }
        }
        yield return 0;
    }

    private void ResponseSlotBtn(Button slotBtn)
    {
        AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/Button Click 2", 1f, 0f);
        Sprite sprite = null;
        // No entry means this slot never got a photo, so the click only plays the sound.
        if (slotSprites.TryGetValue(slotBtn.name, out sprite))
        {
            animator.SetTrigger("hide");
            ScheduleManager.Schedule(delegate () {
                this.gameObject.SetActive(false);
                DragAndScale.usefull = true;
            }, 0.5f, false, 1f);

            if (selectedPhotoHandle != null)
            {
                selectedPhotoHandle(sprite);
            }
        }
    }

    private void OnSlot1Btn()
    {
        ResponseSlotBtn(photoSlot1Btn);
    }

    private void OnSlot2Btn()
    {
        ResponseSlotBtn(photoSlot2Btn);
    }

    private void OnSlot3Btn()
    {
        ResponseSlotBtn(photoSlot3Btn);
    }

    private void OnSlot4Btn()
    {
        ResponseSlotBtn(photoSlot4Btn);
    }

}
