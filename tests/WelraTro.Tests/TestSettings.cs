// WinForms under Mono does not bear dialogs on several threads at once: test classes run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
