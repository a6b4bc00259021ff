/*
 * Collects face-module entries, each with a code, a title and a sync or async delegate that builds
 * a settings object holding temperature and health visibility flags. Callers add entries to
 * ModuleContributors and later call GetSettingsAsync on each entry to resolve its settings.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Extensions.Options;

namespace Zalvotia.Ics.Face.Units;
public class FaceModuleOptions {

    /// <summary>
    /// Getter-only and created in the constructor, so it is never null; entries are added to the
    /// list itself, and duplicates are allowed.
    /// </summary>
    public List<FaceModuleOptionsItem> ModuleContributors { get; }
    public FaceModuleOptions() {
        ModuleContributors = new List<FaceModuleOptionsItem>();
    }
}
/// <summary>
/// 人脸模块配置信息
/// </summary>
public class FaceModuleOptionsItem {
    private Func<FaceModuleOptionsSettings, FaceModuleOptionsSettings> SettingFunc;
    private Func<FaceModuleOptionsSettings, Task<FaceModuleOptionsSettings>> SettingFuncAsync;
    /// <summary>
    /// 模块代码
    /// </summary>
    public string ModuleCode { get; set; }
    /// <summary>
    /// 模块标题
    /// </summary>
    public string Title { get; set; }
    /// <summary>
    /// 获取模块设置
    /// </summary>
    /// <returns></returns>
    public async Task<FaceModuleOptionsSettings> GetSettingsAsync() {
        // Each constructor sets only one delegate, so at most one branch runs; a null delegate
        // argument falls through to default settings.
        if ( SettingFuncAsync != null ) {
            // Every call passes a fresh settings object, so no state carries between calls.
            return await SettingFuncAsync.Invoke(new FaceModuleOptionsSettings());
        }
        else if ( SettingFunc != null ) {
            return SettingFunc.Invoke(new FaceModuleOptionsSettings());
        }
        return new FaceModuleOptionsSettings();
    }

    /// <summary>
    /// 构造
    /// </summary>
    /// <param name="moduleCode"></param>
    /// <param name="title"></param>
    /// <param name="temperatureVisible"></param>
    /// <param name="healthVisible"></param>
    public FaceModuleOptionsItem(string moduleCode, string title, bool temperatureVisible = false, bool healthVisible = false) {
        this.ModuleCode = moduleCode;
        this.Title = title;
        // Captures both flags and ignores the incoming settings object.
        this.SettingFunc = ( x => new FaceModuleOptionsSettings { TemperatureVisible = temperatureVisible, HealthVisible = healthVisible } );
    }

    public FaceModuleOptionsItem(string moduleCode, string title, Func<FaceModuleOptionsSettings, Task<FaceModuleOptionsSettings>> settingFunc) {
        this.ModuleCode = moduleCode;
        this.Title = title;
        this.SettingFuncAsync = settingFunc;
    }
    public FaceModuleOptionsItem(string moduleCode, string title, Func<FaceModuleOptionsSettings, FaceModuleOptionsSettings> settingFunc) {
        this.ModuleCode = moduleCode;
        this.Title = title;
        this.SettingFunc = settingFunc;
    }
}

/// <summary>
/// Both flags default to false.
/// </summary>
public class FaceModuleOptionsSettings {
    /// <summary>
    /// 是否显示体温
    /// </summary>
    public bool TemperatureVisible { get; set; }
    /// <summary>
    /// 是否显示健康状况
    /// </summary>
    public bool HealthVisible { get; set; }
}
