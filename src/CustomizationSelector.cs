/*
 * Loads character customization sprites from Resources folders once, when the component is
 * enabled, and groups them into item objects kept in static arrays and name-keyed dictionaries
 * split by gender. Sprite names are split on underscores: the first segment gives the gender, the
 * second the part and the third the item name, except for hats and facial hair, which use a fixed
 * first segment and put the name second. Items with a neutral prefix go into both gender
 * collections of their kind. Static getters then return items by wrapped index or by exact name,
 * refreshing each item's unlocked and purchased flags from PublicItemVariables first, so they need
 * OnEnable to have filled the collections before they are called.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class CustomizationSelector : MonoBehaviour
{
    /// <summary>
    /// Each flag is set from its initializer's return value in OnEnable; every initializer shown
    /// returns true once it finishes, so a flag keeps its previous value only if its initializer,
    /// or an earlier one, throws.
    /// </summary>
    public static bool costumesReady = false;
    public static bool skinsReady = false;
    public static bool hatsReady = false;
    public static bool facialHairsReady = false;
    public static bool hairsReady = false;
    public static bool headsReady = false;
    public static bool mouthsReady = false;
    public static bool nosesReady = false;

    /// <summary>
    /// Ordered lists for the index getters; each array keeps the order in which items were placed,
    /// which follows the order Resources.LoadAll returned the sprites.
    /// </summary>
    private static Costume[] costumesMale;
    private static Costume[] costumesFemale;
    private static Skin[] skinsMale;
    private static Skin[] skinsFemale;
    private static Hair[] hairsMale;
    private static Hair[] hairsFemale;
    private static Head[] headsMale;
    private static Head[] headsFemale;
    private static Mouth[] mouthsMale;
    private static Mouth[] mouthsFemale;
    private static Nose[] nosesMale;
    private static Nose[] nosesFemale;
    private static FacialHair[] facialHairs;
    private static Hat[] hats;


    /// <summary>
    /// Name-keyed lookups for the ByName getters, holding the same objects as the arrays above, so
    /// flags set through one path are seen through the other.
    /// </summary>
    private static Dictionary<string, CustomizationItem> costumesMaleDictionary;
    private static Dictionary<string, CustomizationItem> costumesFemaleDictionary;
    private static Dictionary<string, CustomizationItem> skinsMaleDictionary;
    private static Dictionary<string, CustomizationItem> skinsFemaleDictionary;
    private static Dictionary<string, CustomizationItem> hairsMaleDictionary;
    private static Dictionary<string, CustomizationItem> hairsFemaleDictionary;
    private static Dictionary<string, CustomizationItem> headsMaleDictionary;
    private static Dictionary<string, CustomizationItem> headsFemaleDictionary;
    private static Dictionary<string, CustomizationItem> mouthsMaleDictionary;
    private static Dictionary<string, CustomizationItem> mouthsFemaleDictionary;
    private static Dictionary<string, CustomizationItem> nosesMaleDictionary;
    private static Dictionary<string, CustomizationItem> nosesFemaleDictionary;
    private static Dictionary<string, CustomizationItem> hatsDictionary;
    private static Dictionary<string, CustomizationItem> facialHairsDictionary;


    /// <summary>
    /// Neutral comes from any sprite prefix other than Male or Lady; the getters treat every
    /// non-Female request, Neutral included, as male.
    /// </summary>
    public enum Gender { Male, Female, Neutral }

    /// <summary>
    /// Runs the initializers in a fixed order, then destroys its own GameObject; the loaded
    /// collections are static and stay after the object is gone. If an initializer throws, it and
    /// all later ones leave their collections and ready flags unchanged.
    /// </summary>
    void OnEnable()
    {

        costumesReady = InitializeCostumes();
        skinsReady = InitializeSkins();
        hatsReady = InitializeHats();
        facialHairsReady = InitializeFacialHairs();
        hairsReady = InitializeHairs();
        headsReady = InitializeHeads();
        mouthsReady = InitializeMouths();
        nosesReady = InitializeNoses();
        Destroy(gameObject);
    }
    public static Costume GetCostume(int i, Gender g)
    {
        // The index comes from the female list for female requests and from the male list
        // otherwise. A negative i wraps to its absolute remainder, e.g. i = -7 with 5 costumes
        // gives -7 % 5 = -2, so index 2. An empty list makes the modulo divide by zero.
        Costume[] costumes = g == Gender.Female ? costumesFemale : costumesMale;
        int index = Mathf.Abs(i % costumes.Length);
        
        Costume c = costumes[index];
        // These calls write onto the shared item held by both the array and the dictionary, so
        // every holder of that object sees the refreshed flags; a Neutral costume is the same
        // object in both gender lists.
        c.SetUnlocked(PublicItemVariables.CheckUnlocked(c.Name));
        c.SetPurchased(PublicItemVariables.CheckPurchased(c.Name));
        return c;
    }

    public static Costume GetCostumeByName(string s, Gender g)
    {
        Costume c;
        // The indexer throws KeyNotFoundException when s is not a loaded name; keys are the third
        // sprite-name segment, compared case-sensitively. A Neutral costume is found under either
        // gender.
        if (g == Gender.Female)  c = (Costume)costumesFemaleDictionary[s];
        else c = (Costume)costumesMaleDictionary[s];
        
        c.SetUnlocked(PublicItemVariables.CheckUnlocked(c.Name));
        c.SetPurchased(PublicItemVariables.CheckPurchased(c.Name));
        return c;
    }

    public static Skin GetSkin(int i, Gender g)
    {
        
        // Works like GetCostume: a negative i wraps to its absolute remainder, a female request
        // reads the female list, and an empty list makes the modulo divide by zero.
        Skin[] skins = g == Gender.Female ? skinsFemale : skinsMale;
        Skin s = skins[Mathf.Abs(i % skins.Length)];
        s.SetUnlocked(PublicItemVariables.CheckUnlocked(s.Name));
        s.SetPurchased(PublicItemVariables.CheckPurchased(s.Name));
        return s;
    }

    public static Skin GetSkinByName(string s, Gender g)
    {
        Skin ss;
        // Same lookup as GetCostumeByName, so a missing name throws and a Neutral skin is found
        // under either gender.
        if (g == Gender.Female) ss = (Skin)skinsFemaleDictionary[s];
        else ss = (Skin)skinsMaleDictionary[s];
        ss.SetUnlocked(PublicItemVariables.CheckUnlocked(ss.Name));
        ss.SetPurchased(PublicItemVariables.CheckPurchased(ss.Name));
        return ss;
    }

    public static Hat GetHat(int i, Gender g)
    {
        
        // Hats keep one list for every gender, so g is not read; i wraps as in GetCostume, e.g. i
        // = 7 with 3 hats gives index 1.
        Hat h = hats[Mathf.Abs(i % hats.Length)];
        h.SetUnlocked(PublicItemVariables.CheckUnlocked(h.Name));
        h.SetPurchased(PublicItemVariables.CheckPurchased(h.Name));

        return h;
    }

    public static Hat GetHatByName(string name, Gender g)
    {
        // Hat keys come from the second sprite-name segment, so name must match it exactly or the
        // indexer throws KeyNotFoundException.
        Hat h = (Hat)hatsDictionary[name];
        h.SetUnlocked(PublicItemVariables.CheckUnlocked(h.Name));
        h.SetPurchased(PublicItemVariables.CheckPurchased(h.Name));
        return h;
    }

    public static FacialHair GetFacialHair(int i, Gender g)
    {
        
        // Facial hair also keeps a single list and does not read g.
        FacialHair f = facialHairs[Mathf.Abs(i % facialHairs.Length)];
        f.SetUnlocked(PublicItemVariables.CheckUnlocked(f.Name));
        f.SetPurchased(PublicItemVariables.CheckPurchased(f.Name));
        return f;
    }

    public static FacialHair GetFacialHairByName(string name, Gender g)
    {
        FacialHair f = (FacialHair)facialHairsDictionary[name];
        f.SetUnlocked(PublicItemVariables.CheckUnlocked(f.Name));
        f.SetPurchased(PublicItemVariables.CheckPurchased(f.Name));
        return f;
    }

    public static Hair GetHair(int i, Gender g)
    {
        
        // A female request reads the female list.
        Hair[] hairs = g == Gender.Female ? hairsFemale : hairsMale;
        Hair h = hairs[Mathf.Abs(i % hairs.Length)];
        h.SetUnlocked(PublicItemVariables.CheckUnlocked(h.Name));
        h.SetPurchased(PublicItemVariables.CheckPurchased(h.Name));
        return h;
    }

    public static Hair GetHairByName(string s, Gender g)
    {
        
        Hair h;
        // Female requests read the female dictionary; Male and Neutral requests read the male one.
        if(g == Gender.Female) h = (Hair)hairsFemaleDictionary[s];
        else h = (Hair)hairsMaleDictionary[s];

        h.SetUnlocked(PublicItemVariables.CheckUnlocked(h.Name));
        h.SetPurchased(PublicItemVariables.CheckPurchased(h.Name));

        return h;
    }

    public static Head GetHead(int i, Gender g)
    {
        
        // Indexes one range made of the male heads followed by the female heads, and g is not
        // read. With 3 male and 2 female heads, i = 4 gives index 4, past the male part, and reads
        // headsFemale[1]; i = -6 gives -6 % 5 = -1, so index 1, headsMale[1]. A Neutral head sits
        // in both lists, so it occupies two positions in this range.
        int index = Mathf.Abs(i % (headsMale.Length + headsFemale.Length));
        Head h;
        if (index < headsMale.Length) h = headsMale[index];
        else h = headsFemale[index - headsMale.Length];

        h.SetUnlocked(PublicItemVariables.CheckUnlocked(h.Name));
        h.SetPurchased(PublicItemVariables.CheckPurchased(h.Name));
        return h;
    }

    public static Head GetHeadByName(string s, Gender g)
    {
        Head h;
        // Unlike GetHead, this lookup does choose the list by gender.
        if (g == Gender.Female) h = (Head)headsFemaleDictionary[s];
        else h = (Head)headsMaleDictionary[s];

        h.SetUnlocked(PublicItemVariables.CheckUnlocked(h.Name));
        h.SetPurchased(PublicItemVariables.CheckPurchased(h.Name));

        return h;
    }

    public static Mouth GetMouth(int i, Gender g)
    {
        
        // A female request reads the female list. An empty list makes the modulo divide by zero.
        Mouth[] mouths = g == Gender.Female ? mouthsFemale : mouthsMale;
        Mouth m = mouths[Mathf.Abs(i % mouths.Length)];
        m.SetUnlocked(PublicItemVariables.CheckUnlocked(m.Name));
        m.SetPurchased(PublicItemVariables.CheckPurchased(m.Name));
        return m;
    }


    public static Mouth GetMouthByName(string s, Gender g)
    {
        Mouth m;
        if (g == Gender.Female) m = (Mouth)mouthsFemaleDictionary[s];
        else m = (Mouth)mouthsMaleDictionary[s];
        m.SetUnlocked(PublicItemVariables.CheckUnlocked(m.Name));
        m.SetPurchased(PublicItemVariables.CheckPurchased(m.Name));
        return m;
    }

    public static Nose GetNose(int i, Gender g)
    {
        
        // A female request reads the female list. An empty list makes the modulo divide by zero.
        Nose[] noses = g == Gender.Female ? nosesFemale : nosesMale;
        Nose n = noses[Mathf.Abs(i % noses.Length)];
        n.SetUnlocked(PublicItemVariables.CheckUnlocked(n.Name));
        n.SetPurchased(PublicItemVariables.CheckPurchased(n.Name));
        return n;
    }
    public static Nose GetNoseByName(string s, Gender g)
    {
        Nose n;
        if (g == Gender.Female) n = (Nose)nosesFemaleDictionary[s];
        else n = (Nose)nosesMaleDictionary[s];
        n.SetUnlocked(PublicItemVariables.CheckUnlocked(n.Name));
        n.SetPurchased(PublicItemVariables.CheckPurchased(n.Name));
        return n;
    }


    /// <summary>
    /// Builds costumes from sprites named Gender_Part_Name. A costume is emitted when the most
    /// recently seen pant leg, both sleeves and the shirt all carry the same prefix and name.
    /// This depends on the sprites of one costume coming in together in the order LoadAll returns
    /// them.
    /// </summary>
    bool InitializeCostumes()
    {
        costumesMaleDictionary = new Dictionary<string, CustomizationItem>();
        costumesFemaleDictionary = new Dictionary<string, CustomizationItem>();

        // An empty folder leaves both arrays and dictionaries empty and still returns true.
        Sprite[] sprites = Resources.LoadAll<Sprite>("Costumes/Attire");

        ArrayList tempMaleArray = new ArrayList();
        ArrayList tempFemaleArray = new ArrayList();

        // Starting values for the four part slots before any sprite of that part has been read;
        // SetReady returns true only once every slot holds a non-null sprite whose name key
        // matches the others.
        Sprite prevPantLeg = Sprite.Create(null, Rect.zero, Vector2.zero);
        Sprite prevRightSleeve = Sprite.Create(null, Rect.zero, Vector2.zero);
        Sprite prevLeftSleeve = Sprite.Create(null, Rect.zero, Vector2.zero);
        Sprite prevShirt = Sprite.Create(null, Rect.zero, Vector2.zero);

        foreach (Sprite p in sprites)
        {
            // A sprite whose second segment names a part needs a third segment as well, read below
            // and in SetReady, or indexing throws IndexOutOfRangeException.
            string[] name = Regex.Split(p.name, "_");
            Gender g = GetGender(name[0]);

            // Sprites whose second segment is none of the five part names are skipped.
            switch (name[1])
            {
                // A LadyPantLeg is taken under a Lady or neutral prefix and ignored under a Male
                // prefix, leaving the pant leg slot unchanged; MalePantLeg below is the mirror
                // case.
                case "LadyPantLeg":
                    if (g != Gender.Male)
                    {
                        prevPantLeg = p;
                        // Every part case stores its sprite and then tests all four slots, so a
                        // costume is built when whichever part comes last completes the set.
                        // Example: with Lady_Shirt_Pirate, Lady_LeftSleeve_Pirate and
                        // Lady_RightSleeve_Pirate held, Lady_LadyPantLeg_Pirate makes all four
                        // keys Lady_Pirate and adds one Female costume named Pirate.
                        if (SetReady(prevPantLeg, prevRightSleeve, prevLeftSleeve, prevShirt))
                        {
                            // A neutral set with both a LadyPantLeg and a MalePantLeg sprite can
                            // complete twice under the same name, and the second Dictionary.Add
                            // then throws ArgumentException.
                            CustomizationItem c = new Costume(name[2], prevPantLeg, prevLeftSleeve, prevRightSleeve, prevShirt);
                            PlaceGenderedItem(g, ref c, ref costumesMaleDictionary, ref costumesFemaleDictionary, ref tempMaleArray, ref tempFemaleArray);
                        }
                    }
                    break;
                case "MalePantLeg":
                    if (g != Gender.Female)
                    {
                        prevPantLeg = p;
                        if (SetReady(prevPantLeg, prevRightSleeve, prevLeftSleeve, prevShirt))
                        {
                            CustomizationItem c = new Costume(name[2], prevPantLeg, prevLeftSleeve, prevRightSleeve, prevShirt);
                            PlaceGenderedItem(g, ref c, ref costumesMaleDictionary, ref costumesFemaleDictionary, ref tempMaleArray, ref tempFemaleArray);
                        }
                    }
                    break;
                case "LeftSleeve":
                    prevLeftSleeve = p;
                    if (SetReady(prevPantLeg, prevRightSleeve, prevLeftSleeve, prevShirt))
                    {
                        CustomizationItem c = new Costume(name[2], prevPantLeg, prevLeftSleeve, prevRightSleeve, prevShirt);
                        PlaceGenderedItem(g, ref c, ref costumesMaleDictionary, ref costumesFemaleDictionary, ref tempMaleArray, ref tempFemaleArray);
                    }
                    break;
                case "RightSleeve":
                    prevRightSleeve = p;
                    if (SetReady(prevPantLeg, prevRightSleeve, prevLeftSleeve, prevShirt))
                    {
                        CustomizationItem c = new Costume(name[2], prevPantLeg, prevLeftSleeve, prevRightSleeve, prevShirt);
                        PlaceGenderedItem(g, ref c, ref costumesMaleDictionary, ref costumesFemaleDictionary, ref tempMaleArray, ref tempFemaleArray);
                    }

                    break;
                case "Shirt":
                    prevShirt = p;
                    if (SetReady(prevPantLeg, prevRightSleeve, prevLeftSleeve, prevShirt))
                    {
                        CustomizationItem c = new Costume(name[2], prevPantLeg, prevLeftSleeve, prevRightSleeve, prevShirt);
                        PlaceGenderedItem(g, ref c, ref costumesMaleDictionary, ref costumesFemaleDictionary, ref tempMaleArray, ref tempFemaleArray);
                    }
                    break;
            }
        }
        // ToArray(typeof(Costume)) builds a typed array; each element fits because only Costume
        // objects are placed in these lists.
        costumesMale = (Costume[])tempMaleArray.ToArray(typeof(Costume));
        costumesFemale = (Costume[])tempFemaleArray.ToArray(typeof(Costume));

        return true;
    }

    /// <summary>
    /// Same slot scheme as InitializeCostumes for the Skins folder: LadyLeg or MaleLeg, LeftArm,
    /// RightArm and Torso, each keyed on prefix and third segment, with a skin built when the last
    /// of four matching parts is read.
    /// </summary>
    bool InitializeSkins()
    {
        skinsMaleDictionary = new Dictionary<string, CustomizationItem>();
        skinsFemaleDictionary = new Dictionary<string, CustomizationItem>();
        Sprite[] sprites = Resources.LoadAll<Sprite>("Skins");

        ArrayList tempMaleArray = new ArrayList();
        ArrayList tempFemaleArray = new ArrayList();

        Sprite prevLeg = Sprite.Create(null, Rect.zero, Vector2.zero);
        Sprite prevLeftArm = Sprite.Create(null, Rect.zero, Vector2.zero);
        Sprite prevRightArm = Sprite.Create(null, Rect.zero, Vector2.zero);
        Sprite prevTorso = Sprite.Create(null, Rect.zero, Vector2.zero);

        foreach (Sprite p in sprites)
        {
            string[] name = Regex.Split(p.name, "_");
            Gender g = GetGender(name[0]);

            switch (name[1])
            {
                case "LadyLeg":
                    if (g != Gender.Male)
                    {
                        prevLeg = p;
                        if (SetReady(prevLeg, prevRightArm, prevLeftArm, prevTorso))
                        {
                            CustomizationItem c = new Skin(name[2], prevLeg, prevLeftArm, prevRightArm, prevTorso);
                            PlaceGenderedItem(g, ref c, ref skinsMaleDictionary, ref skinsFemaleDictionary, ref tempMaleArray, ref tempFemaleArray);
                        }
                    }
                    break;
                case "MaleLeg":
                    if (g != Gender.Female)
                    {
                        prevLeg = p;
                        if (SetReady(prevLeg, prevRightArm, prevLeftArm, prevTorso))
                        {
                            CustomizationItem c = new Skin(name[2], prevLeg, prevLeftArm, prevRightArm, prevTorso);
                            PlaceGenderedItem(g, ref c, ref skinsMaleDictionary, ref skinsFemaleDictionary, ref tempMaleArray, ref tempFemaleArray);
                        }
                    }
                    break;
                case "LeftArm":
                    prevLeftArm = p;
                    if (SetReady(prevLeg, prevRightArm, prevLeftArm, prevTorso))
                    {
                        CustomizationItem c = new Skin(name[2], prevLeg, prevLeftArm, prevRightArm, prevTorso);
                        PlaceGenderedItem(g, ref c, ref skinsMaleDictionary, ref skinsFemaleDictionary, ref tempMaleArray, ref tempFemaleArray);
                    }
                    break;
                case "RightArm":
                    prevRightArm = p;
                    if (SetReady(prevLeg, prevRightArm, prevLeftArm, prevTorso))
                    {
                        CustomizationItem c = new Skin(name[2], prevLeg, prevLeftArm, prevRightArm, prevTorso);
                        PlaceGenderedItem(g, ref c, ref skinsMaleDictionary, ref skinsFemaleDictionary, ref tempMaleArray, ref tempFemaleArray);
                    }
                    break;
                case "Torso":
                    prevTorso = p;
                    if (SetReady(prevLeg, prevRightArm, prevLeftArm, prevTorso))
                    {
                        CustomizationItem c = new Skin(name[2], prevLeg, prevLeftArm, prevRightArm, prevTorso);
                        PlaceGenderedItem(g, ref c, ref skinsMaleDictionary, ref skinsFemaleDictionary, ref tempMaleArray, ref tempFemaleArray);
                    }
                    break;
            }
        }
        skinsMale = (Skin[])tempMaleArray.ToArray(typeof(Skin));
        skinsFemale = (Skin[])tempFemaleArray.ToArray(typeof(Skin));

        return true;
    }

    /// <summary>
    /// Hat sprites use a two-segment name such as Hat_Top; sprites with any other first segment are
    /// skipped, and a sprite named Hat with no underscore throws at name[1].
    /// </summary>
    bool InitializeHats()
    {
        hatsDictionary = new Dictionary<string, CustomizationItem>();
        Sprite[] spritesHats = Resources.LoadAll<Sprite>("Costumes/Hats");
        ArrayList tempArray = new ArrayList();

        foreach (Sprite p in spritesHats)
        {
            string[] name = Regex.Split(p.name, "_");
            if (name[0].Equals("Hat"))
            {
                Hat h = new Hat(name[1], p);
                tempArray.Add(h);
                // Dictionary.Add throws ArgumentException when two hat sprites share a name, which
                // also stops the initializers after this one in OnEnable.
                hatsDictionary.Add(h.Name, h);
            }
        }
        hats = (Hat[])tempArray.ToArray(typeof(Hat));
        return true;
    }

    bool InitializeFacialHairs()
    {
        facialHairsDictionary = new Dictionary<string, CustomizationItem>();
        // Reads the FaceHair folder but keeps only sprites whose first segment is FacialHair,
        // naming each by the second segment.
        Sprite[] spritesBeards = Resources.LoadAll<Sprite>("FaceHair");
        ArrayList tempArray = new ArrayList();

        foreach (Sprite p in spritesBeards)
        {
            string[] name = Regex.Split(p.name, "_");
            if (name[0].Equals("FacialHair"))
            {
                FacialHair h = new FacialHair(name[1], p);
                tempArray.Add(h);
                facialHairsDictionary.Add(h.Name, h);
            }
        }
        facialHairs = (FacialHair[])tempArray.ToArray(typeof(FacialHair));
        return true;
    }

    bool InitializeHairs()
    {
        hairsMaleDictionary = new Dictionary<string, CustomizationItem>();
        hairsFemaleDictionary = new Dictionary<string, CustomizationItem>();

        Sprite[] spritesHairs = Resources.LoadAll<Sprite>("Hair");

        ArrayList tempMaleArray = new ArrayList();
        ArrayList tempFemaleArray = new ArrayList();

        foreach (Sprite p in spritesHairs)
        {
            string[] name = Regex.Split(p.name, "_");
            Gender g = GetGender(name[0]);
            // Only sprites with Hair as the second segment are kept; the first segment still picks
            // the gender, so Lady_Hair_Bob goes to the female collections and Any_Hair_Bob to
            // both.
            if (name[1].Equals("Hair"))
            {
                CustomizationItem h = new Hair(name[2], p);
                PlaceGenderedItem(g, ref h, ref hairsMaleDictionary, ref hairsFemaleDictionary, ref tempMaleArray, ref tempFemaleArray);
            }
        }

        hairsMale = (Hair[])tempMaleArray.ToArray(typeof(Hair));
        hairsFemale = (Hair[])tempFemaleArray.ToArray(typeof(Hair));

        return true;
    }

    bool InitializeHeads()
    {
        headsMaleDictionary = new Dictionary<string, CustomizationItem>();
        headsFemaleDictionary = new Dictionary<string, CustomizationItem>();
        Sprite[] spritesHeads = Resources.LoadAll<Sprite>("Heads");

        ArrayList tempMaleArray = new ArrayList();
        ArrayList tempFemaleArray = new ArrayList();

        foreach (Sprite p in spritesHeads)
        {
            string[] name = Regex.Split(p.name, "_");
            Gender g = GetGender(name[0]);
            if (name[1].Equals("Head"))
            {
                // Unlike the other single-sprite items, a head records the gender parsed from its
                // prefix, Neutral included.
                CustomizationItem h = new Head(name[2], g, p);
                PlaceGenderedItem(g, ref h, ref headsMaleDictionary, ref headsFemaleDictionary, ref tempMaleArray, ref tempFemaleArray);
            }
        }

        headsMale = (Head[])tempMaleArray.ToArray(typeof(Head));
        headsFemale = (Head[])tempFemaleArray.ToArray(typeof(Head));

        return true;
    }

    /// <summary>
    /// Same pattern as InitializeHairs with Mouth as the required second segment.
    /// </summary>
    bool InitializeMouths()
    {
        mouthsMaleDictionary = new Dictionary<string, CustomizationItem>();
        mouthsFemaleDictionary = new Dictionary<string, CustomizationItem>();
        Sprite[] spritesMouths = Resources.LoadAll<Sprite>("Mouths");

        ArrayList tempMaleArray = new ArrayList();
        ArrayList tempFemaleArray = new ArrayList();

        foreach (Sprite p in spritesMouths)
        {
            string[] name = Regex.Split(p.name, "_");
            Gender g = GetGender(name[0]);
            if (name[1].Equals("Mouth"))
            {
                CustomizationItem h = new Mouth(name[2], p);
                PlaceGenderedItem(g, ref h, ref mouthsMaleDictionary, ref mouthsFemaleDictionary, ref tempMaleArray, ref tempFemaleArray);
            }
        }

        mouthsMale = (Mouth[])tempMaleArray.ToArray(typeof(Mouth));
        mouthsFemale = (Mouth[])tempFemaleArray.ToArray(typeof(Mouth));

        return true;
    }

    /// <summary>
    /// Same pattern as InitializeHairs with Nose as the required second segment.
    /// </summary>
    bool InitializeNoses()
    {
        nosesMaleDictionary = new Dictionary<string, CustomizationItem>();
        nosesFemaleDictionary = new Dictionary<string, CustomizationItem>();
        Sprite[] spritesNoses = Resources.LoadAll<Sprite>("Noses");

        ArrayList tempMaleArray = new ArrayList();
        ArrayList tempFemaleArray = new ArrayList();

        foreach (Sprite p in spritesNoses)
        {
            string[] name = Regex.Split(p.name, "_");
            Gender g = GetGender(name[0]);
            if (name[1].Equals("Nose"))
            {
                CustomizationItem h = new Nose(name[2], p);
                PlaceGenderedItem(g, ref h, ref nosesMaleDictionary, ref nosesFemaleDictionary, ref tempMaleArray, ref tempFemaleArray);
            }
        }

        nosesMale = (Nose[])tempMaleArray.ToArray(typeof(Nose));
        nosesFemale = (Nose[])tempFemaleArray.ToArray(typeof(Nose));

        return true;
    }

    /// <summary>
    /// True only when all four sprites are non-null and their first and third underscore-separated
    /// segments are equal. Each sprite name needs at least three segments, or name[2] throws.
    /// </summary>
    static bool SetReady(Sprite s1, Sprite s2, Sprite s3, Sprite s4)
    {
        if (s1 == null || s2 == null || s3 == null || s4 == null) return false;
        string[] name = Regex.Split(s1.name, "_");
        // Keys join the first and third segments, so the part name is ignored: Lady_Shirt_Pirate
        // and Lady_LeftSleeve_Pirate both give Lady_Pirate, while Male_Shirt_Pirate gives
        // Male_Pirate and does not match them.
        string n1 = name[0] + "_" + name[2];
        name = Regex.Split(s2.name, "_");
        string n2 = name[0] + "_" + name[2];
        name = Regex.Split(s3.name, "_");
        string n3 = name[0] + "_" + name[2];
        name = Regex.Split(s4.name, "_");
        string n4 = name[0] + "_" + name[2];

        if (n1.Equals(n2) && n1.Equals(n3) && n1.Equals(n4))
            return true;
        else return false;
    }

    /// <summary>
    /// Exact, case-sensitive matches: Male maps to Male, Lady to Female, and anything else, such as
    /// Female or male, to Neutral.
    /// </summary>
    static Gender GetGender(string g)
    {
        if (g.Equals("Male")) return Gender.Male;
        if (g.Equals("Lady")) return Gender.Female;
        else return Gender.Neutral;
    }

    /// <summary>
    /// Adds c to the array and dictionary of its gender, or to both pairs when Neutral.
    /// Dictionary.Add throws ArgumentException on a name already present, so a Neutral item
    /// collides with a Male or Female item of the same name in that kind; in the Neutral case a
    /// throw from the female dictionary comes after c is already in both arrays.
    /// </summary>
    static void PlaceGenderedItem(Gender g,
        ref CustomizationItem c,
        ref Dictionary<string, CustomizationItem> maleDictionary,
        ref Dictionary<string, CustomizationItem> femaleDictionary,
        ref ArrayList maleArray,
        ref ArrayList femaleArray)
    {
        switch (g)
        {
            case Gender.Male:
                maleDictionary.Add(c.Name, c);
                maleArray.Add(c);
                break;
            case Gender.Female:
                femaleArray.Add(c);
                femaleDictionary.Add(c.Name, c);
                break;
            case Gender.Neutral:
                femaleArray.Add(c);
                maleArray.Add(c);
                femaleDictionary.Add(c.Name, c);
                maleDictionary.Add(c.Name, c);
                break;
        }
    }
}
/// <summary>
/// Holds the four sprites of one costume set, read-only after construction; the constructor takes
/// name, pant leg, left sleeve, right sleeve and shirt in that order, which the initializer's calls
/// follow.
/// </summary>
public class Costume : CustomizationItem
{
    private Sprite _PantLeg;
    private Sprite _LeftSleeve;
    private Sprite _RightSleeve;
    private Sprite _Shirt;
    public Costume(string Name, Sprite PantLeg, Sprite LeftSleeve, Sprite RightSleeve, Sprite Shirt) : base(Name)
    {
        _Shirt = Shirt;
        _RightSleeve = RightSleeve;
        _LeftSleeve = LeftSleeve;
        _PantLeg = PantLeg;
    }
    public Sprite PantLeg
    {
        get { return _PantLeg; }
    }

    public Sprite LeftSleeve
    {
        get { return _LeftSleeve; }
    }

    public Sprite RightSleeve
    {
        get { return _RightSleeve; }
    }

    public Sprite Shirt
    {
        get { return _Shirt; }
    }
}
/// <summary>
/// Skin counterpart of Costume, taking name, leg, left arm, right arm and torso in that order.
/// </summary>
public class Skin : CustomizationItem
{
    private Sprite _Leg;
    private Sprite _LeftArm;
    private Sprite _RightArm;
    private Sprite _Torso;
    public Skin(string Name, Sprite Leg, Sprite LeftArm, Sprite RightArm, Sprite Torso) : base(Name)
    {
        _Torso = Torso;
        _RightArm = RightArm;
        _LeftArm = LeftArm;
        _Leg = Leg;
    }
    public Sprite Leg
    {
        get { return _Leg; }
    }

    public Sprite LeftArm
    {
        get { return _LeftArm; }
    }

    public Sprite RightArm
    {
        get { return _RightArm; }
    }

    public Sprite Torso
    {
        get { return _Torso; }
    }
}
/// <summary>
/// Single-sprite item; hats are not split by gender.
/// </summary>
public class Hat : CustomizationItem
{
    private Sprite _Sprite;

    public Hat(string Name, Sprite Sprite) : base(Name)
    {
        _Sprite = Sprite;
    }

    public Sprite Sprite
    {
        get { return _Sprite; }
    }
}
/// <summary>
/// Single-sprite item kept in one list for every gender.
/// </summary>
public class FacialHair : CustomizationItem
{
    private Sprite _Sprite;

    public FacialHair(string Name, Sprite Sprite) : base(Name)
    {
        _Sprite = Sprite;
    }

    public Sprite Sprite
    {
        get { return _Sprite; }
    }
}
/// <summary>
/// Single-sprite item placed by the gender of its sprite prefix.
/// </summary>
public class Hair : CustomizationItem
{
    private Sprite _Sprite;

    public Hair(string Name, Sprite Sprite) : base(Name)
    {
        _Sprite = Sprite;
    }

    public Sprite Sprite
    {
        get { return _Sprite; }
    }
}
/// <summary>
/// Keeps the gender parsed at load, so a head taken from the combined GetHead range still shows
/// which prefix it came from.
/// </summary>
public class Head : CustomizationItem
{
    private Sprite _Sprite;
    private CustomizationSelector.Gender _Gender;

    public Head(string Name, CustomizationSelector.Gender Gender, Sprite Sprite) : base(Name)
    {
        _Sprite = Sprite;
        _Gender = Gender;
    }

    public Sprite Sprite
    {
        get { return _Sprite; }
    }

    public CustomizationSelector.Gender Gender
    {
        get { return _Gender; }
    }
}
/// <summary>
/// Single-sprite item placed by the gender of its sprite prefix.
/// </summary>
public class Mouth : CustomizationItem
{
    private Sprite _Sprite;

    public Mouth(string Name, Sprite Sprite) : base(Name)
    {
        _Sprite = Sprite;
    }

    public Sprite Sprite
    {
        get { return _Sprite; }
    }
}
/// <summary>
/// Single-sprite item placed by the gender of its sprite prefix.
/// </summary>
public class Nose : CustomizationItem
{
    private Sprite _Sprite;
    public Nose(string Name, Sprite Sprite) : base(Name)
    {
        _Sprite = Sprite;
    }
    public Sprite Sprite
    {
        get { return _Sprite; }
    }
}

/// <summary>
/// Base of every item: the name is fixed at construction and serves as the dictionary key, while
/// the unlocked and purchased flags start false and change only through the setters, which the
/// selector's getters call on every fetch.
/// </summary>
public class CustomizationItem
{
    private string _Name;
    private bool _Unlocked;
    private bool _Purchased;
    
    public CustomizationItem(string Name)
    {
        _Name = Name;
        _Unlocked = false;
        _Purchased = false;
    }

    public string Name
    {
        get { return _Name; }
    }

    public bool Unlocked
    {
        get { return _Unlocked; }
    }

    public bool Purchased
    {
        get { return _Purchased; }
    }

    public void SetUnlocked(bool unlocked)
    {
        _Unlocked = unlocked;
    }

    public void SetPurchased(bool purchased)
    {
        _Purchased = purchased;
    }
}
