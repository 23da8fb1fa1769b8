// Stand-in for Futile, the game's sprite library: sprites, containers and an atlas manager that reads
// TexturePacker atlases (a .txt of JSON with its .png beside it) from the mod folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

public static class Futile
{
    public static FAtlasManager atlasManager = new();
}

public class FAtlas
{
    public string name;
    public HashSet<string> elements = new();
}

public class FAtlasManager
{
    // The folder that atlas paths are read from; the host sets it to the mod folder.
    public string modFolder = ".";
    public List<FAtlas> atlases = new();

    public FAtlas GetAtlasWithName(string name) => atlases.FirstOrDefault(a => a.name == name);

    public bool DoesContainElementWithName(string element) =>
        element is "pixel" or "Futile_White" || atlases.Any(a => a.elements.Contains(element));

    public FAtlas LoadAtlas(string path)
    {
        string file = Path.Combine(modFolder, path);
        if (!File.Exists(file + ".png"))
            throw new FileNotFoundException("No atlas image", file + ".png");
        using var json = JsonDocument.Parse(File.ReadAllText(file + ".txt"));
        var atlas = new FAtlas { name = Path.GetFileName(path) };
        foreach (var frame in json.RootElement.GetProperty("frames").EnumerateObject())
            atlas.elements.Add(Path.GetFileNameWithoutExtension(frame.Name));
        atlases.Add(atlas);
        return atlas;
    }
}

public class FNode
{
    public float x, y, scaleX = 1f, scaleY = 1f;
    public FContainer container;

    public float scale
    {
        get => scaleX;
        set => scaleX = scaleY = value;
    }

    public void RemoveFromContainer() => container?.RemoveChild(this);
}

public class FSprite : FNode
{
    public string element;
    public Color color = Color.white;

    public FSprite(string elementName, bool quadType = true)
    {
        if (!Futile.atlasManager.DoesContainElementWithName(elementName))
            throw new Exception("Futile: no loaded atlas holds the element " + elementName);
        element = elementName;
    }
}

public class FContainer : FNode
{
    public List<FNode> children = new();

    public void AddChild(FNode node)
    {
        node.RemoveFromContainer();
        children.Add(node);
        node.container = this;
    }

    public void RemoveChild(FNode node)
    {
        children.Remove(node);
        node.container = null;
    }
}
