/*
 * Wraps erosion as a command with no settings: it has no presets, creates no control, ignores
 * SetValue, needs a selection to run, and gives each run a new ErodeJob that does the pixel work.
 */
using CommandInterface;
using Languages;
using System;

namespace Erode {
  public sealed class ErodeCommand : ImageCommandSingle {

    public const string NAME = "Erode";

    public override string Name {
      get {
        return NAME;
      }
    }

    public override string Text {
      get {
        return base.TranslateText(NAME);
      }
    }

    public override Preset DefaultPreset {
      get {
        return null;
      }
    }

    public override Preset CurrentPreset {
      get {
        return null;
      }
    }

    protected override bool RememberLastUsedPreset {
      get {
        return true;
      }
    }

    public ErodeCommand(Language language)
      : base(language, SelectionSupport.Required) {
    }

    public override Object Clone() {
      ErodeCommand ec = new ErodeCommand(language);
      // The clone keeps the same language and takes the result of SelectionInfo.Clone as its
      // selection info.
      ec.SelectionInfo = (SelectionInfo) SelectionInfo.Clone();
      return ec;
    }

    public override bool CreateControl(ref IImageCommandControl commandCtrl) {
      // No settings control is created, so commandCtrl is left as passed in.
      return false;
    }

    public override BitmapJobSingle CreateJob() {
      return new ErodeJob(language);
    }

    public override void SetValue(string name, string val) {
    }

  }

}
