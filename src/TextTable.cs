/*
 * Wraps one ConfigOperator as a text store for the whole process. The constructor sets Singleton
 * and throws if one already exists. AddTextMap merges a loaded text file into the store, and
 * GetString looks keys up in it.
 */
using System;
using System.Collections.Generic;
using Webgame.Utility;

/// <summary>
/// 多语言支持类！
/// </summary>
public class TextTable {

    private ConfigOperator _textConfig;

    public TextTable() {
        if (Singleton == null) {
            Singleton = this;
            _textConfig = new ConfigOperator();
        } else {
            throw new Exception();
        }
    }

    /// <summary>
    /// 获取指定的字符串
    /// </summary>
    public string GetString(string key) {
        return _textConfig.GetStringValue(key);
    }

    public List<string[]> GetList(string fileName) {
        // Splits each line of the file into columns at tabs and spaces.
        return _textConfig.ReadTextTable(ResourceManager.Singleton.LoadTextFile(fileName), new string[] { "\t", " " });
    }

    public void Write(string name, string value) {
        _textConfig.Write(name, value, string.Empty);
    }

    public static TextTable Singleton { get; private set; }

    public void AddTextMap(string fileName) {
        _textConfig.Read(ResourceManager.Singleton.LoadTextFile(fileName),false);
    }

    public void Clear() {
        // Disposes the shared ConfigOperator, but Singleton still points at this instance
        // afterwards.
        _textConfig.Dispose();
    
    }
}
