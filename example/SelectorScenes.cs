/*
 * Builds the four menus that pick what to play. The room and eliminator selectors share one
 * pattern: a pager whose ScrollSnapRect content is set to the container of rooms or pages. The
 * level and eliminator selectors make their buttons through LevelButton, and Rooms sizes both the
 * room list and each boss button's posters.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>The scenes that choose what to play: room selector, level selector, eliminator selector, boss video.</summary>
public static class SelectorScenes
{
    public const int Rooms = 3;

    public static void BuildRoomSelector()
    {
        GameObject canvas = B.Ui("RoomSelector");
        canvas.AddComponent<Canvas>();
        RoomSelectorController rs = canvas.AddComponent<RoomSelectorController>();
        rs.rc = canvas.AddComponent<GraphicRaycaster>();
        rs.roomControllerAS = B.Audio(canvas, "changingRoom");
        // The container is assigned as the pager's content, so it is what ScrollSnapRect moves. It
        // holds room 1 to room 3 and then newLevelsComing as the last child.
        rs._scrollSnapRect = B.Ui("pager", canvas.transform).AddComponent<ScrollSnapRect>();
        rs.containerWithMonsters = B.Ui("rooms", rs._scrollSnapRect.transform);
        rs._scrollSnapRect.content = (RectTransform)rs.containerWithMonsters.transform;
        for (int i = 1; i <= Rooms; i++)
        {
            GameObject room = B.Image(i.ToString(), rs.containerWithMonsters.transform, "room" + i).gameObject;
            RoomPictureHolder h = room.AddComponent<RoomPictureHolder>();
            // Each room picture gets three sprites, with the Passed file going to completedSprite.
            h.openedSprite = B.Sprite("room" + i + "Opened");
            h.closedSprite = B.Sprite("room" + i + "Closed");
            h.completedSprite = B.Sprite("room" + i + "Passed");
            B.Image("medal", room.transform);
        }
        B.Image("newLevelsComing", rs.containerWithMonsters.transform);
        rs.buttonVideoBoss = B.Button("bossVideoButton", canvas.transform);
    }

    public static void BuildLevelSelector()
    {
        GameObject root = B.Go("LevelSelector");
        LevelSelectorController ls = root.AddComponent<LevelSelectorController>();
        ls.background = B.Renderer("background", root.transform).gameObject;
        GameObject canvas = B.Ui("levels", root.transform);
        canvas.AddComponent<Canvas>();
        // Twenty buttons cover levels 1 to 20; only index 19, which is level 20, is built as the
        // boss button.
        ls.levelButtons = new GameObject[20];
        for (int i = 0; i < 20; i++) ls.levelButtons[i] = LevelButton(i + 1, canvas.transform, i == 19);
    }

    public static void BuildEliminatorSelector()
    {
        GameObject canvas = B.Ui("EliminatorSelector");
        canvas.AddComponent<Canvas>();
        EliminatorLevelSelector es = canvas.AddComponent<EliminatorLevelSelector>();
        es.lsAS = B.Audio(canvas, "changingPage");
        es._scrollSnapRect = B.Ui("pager", canvas.transform).AddComponent<ScrollSnapRect>();
        es.containerWithPages = B.Ui("pages", es._scrollSnapRect.transform);
        es._scrollSnapRect.content = (RectTransform)es.containerWithPages.transform;
        // A single tagged page holds twenty non-boss buttons, which are not kept in any field.
        GameObject page = B.Ui("page1", es.containerWithPages.transform);
        page.tag = "EliminatorLevelPage";
        GameObject levels = B.Ui("levels", page.transform);
        for (int i = 1; i <= 20; i++) LevelButton(i, levels.transform, false);
    }

    public static void BuildVideoBoss()
    {
        GameObject canvas = B.Ui("VideoBoss");
        VideoBossController v = canvas.AddComponent<VideoBossController>();
        // The Canvas is added here and kept in the controller's field.
        v.canvas = canvas.AddComponent<Canvas>();
        v.frame = B.Image("frame", canvas.transform);
        v.movieObject = B.Ui("video", canvas.transform).AddComponent<MediaPlayerCtrl>();
    }

    /// <summary>A level button named by its number, with its signs, skulls, medal and (boss level) posters.</summary>
    private static GameObject LevelButton(int number, Transform parent, bool boss)
    {
        GameObject b = B.Button(number.ToString(), parent);
        LevelButtonController c = b.AddComponent<LevelButtonController>();
        c.levelNum = B.Text("levelNum", b.transform);
        c.completedSign = B.Image("completedSign", b.transform).gameObject;
        c.lockSign = B.Image("lockSign", b.transform).gameObject;
        c.emptyScull1 = B.Image("emptyScull1", b.transform, "emptyScull").gameObject;
        c.emptyScull2 = B.Image("emptyScull2", b.transform, "emptyScull").gameObject;
        c.emptyScull3 = B.Image("emptyScull3", b.transform, "emptyScull").gameObject;
        c.scull1 = B.Image("scull1", b.transform, "scull").gameObject;
        c.scull2 = B.Image("scull2", b.transform, "scull").gameObject;
        c.scull3 = B.Image("scull3", b.transform, "scull").gameObject;
        c.medal = B.Image("medal", b.transform).gameObject;
        // Ordinary buttons stop here. A boss button adds a hidden poster holder with one disabled
        // image per room, so with three rooms it gets bossPoster1 to bossPoster3.
        if (!boss) return b;
        c.bossLevel = true;
        c.poster = (RectTransform)B.Ui("poster", b.transform).transform;
        c.poster.gameObject.SetActive(false);
        c.posters = new Image[Rooms];
        for (int r = 0; r < Rooms; r++)
        {
            c.posters[r] = B.Image("bossPoster" + (r + 1), c.poster);
            c.posters[r].enabled = false;
        }
        return b;
    }
}
