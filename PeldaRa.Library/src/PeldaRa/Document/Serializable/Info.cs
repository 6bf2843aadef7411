using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace PeldaRa.Document.Serializable
{
    /// <summary>
    /// Descriptive information of a document or file: named groups of name/value items, stored as
    /// one JSON string (ToString / FromString) inside the document files.
    /// </summary>
    [Serializable]
    public class Info
    {
        public List<Group> Groups = new List<Group>();

        [JsonIgnore]
        public bool IsEmpty { get { return Groups == null || Groups.Count == 0; } }

        public Group AddGroup(string name)
        {
            Group group = new Group(name, true);
            Groups.Add(group);
            return group;
        }

        /// <summary>The first group with the name, or a new one when create is set; else null.</summary>
        public Group ByName(string name, bool create)
        {
            foreach (Group group in Groups)
                if (group.Name == name) return group;
            return create ? AddGroup(name) : null;
        }

        public Item GetItem(string groupName, string itemName)
        {
            Group group = ByName(groupName, false);
            return group == null ? null : group.ItemByName(itemName);
        }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>An empty or unreadable string gives an empty info.</summary>
        public static Info FromString(string text)
        {
            try
            {
                Info info = JsonConvert.DeserializeObject<Info>(text);
                if (info != null) return info;
            }
            catch (JsonException) { }
            return new Info();
        }

        /// <summary>
        /// Adds the detector's own group and one group per setup object, named by the object's
        /// "Type" parameter and holding its other parameters.
        /// </summary>
        public static void AddGroupsFromSetup(Info info, PeldaRa.Hardware.Setup.Setup setup, PeldaRa.Hardware.Detector.DetectorBase detector)
        {
            if (info == null) return;
            if (detector != null)
            {
                Group group = detector.GetSerializableInfo();
                if (group != null) info.Groups.Add(group);
            }
            if (setup == null || setup.Objects == null) return;
            foreach (PeldaRa.Hardware.Setup.Object obj in setup.Objects)
            {
                Group group = info.AddGroup(obj.GetValue("Type", obj.GetValue("ObjectType", "Object")));
                foreach (PeldaRa.Hardware.Setup.Parameter param in obj.Parameters)
                    if (param.Name != "Type") group.AddItem(param.Name, param.Value, true);
            }
        }
    }

    [Serializable]
    public class Group
    {
        public string Name = "";
        public bool IsVisible = true;
        public List<Item> Items = new List<Item>();
        public List<Group> Groups = new List<Group>();

        public Group() { }

        public Group(string name, bool isVisible)
        {
            Name = name;
            IsVisible = isVisible;
        }

        [JsonIgnore]
        public bool HasItems { get { return Items != null && Items.Count > 0; } }
        [JsonIgnore]
        public bool HasGroups { get { return Groups != null && Groups.Count > 0; } }

        public Item AddItem(string name, string value, bool isVisible = true)
        {
            Item item = new Item(name, value, isVisible);
            Items.Add(item);
            return item;
        }

        public Group AddGroup(string name, bool isVisible = true)
        {
            Group group = new Group(name, isVisible);
            Groups.Add(group);
            return group;
        }

        public Item ItemByName(string name)
        {
            foreach (Item item in Items)
                if (item.Name == name) return item;
            return null;
        }

        /// <summary>The value of the named item, or null when there is none.</summary>
        public string GetItemValue(string name)
        {
            Item item = ItemByName(name);
            return item == null ? null : item.Value;
        }
    }

    [Serializable]
    public class Item
    {
        public string Name = "";
        public string Value = "";
        public bool IsVisible = true;

        public Item() { }

        public Item(string name, string value, bool isVisible = true)
        {
            Name = name;
            Value = value;
            IsVisible = isVisible;
        }
    }
}
