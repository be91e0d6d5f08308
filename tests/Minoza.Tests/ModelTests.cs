/*
 * Starts the model in a fresh temporary folder through ModelStart for each test, runs the checks
 * through start.Run and disposes the model when the using block ends. The first test looks at the
 * single starting group and the layout, then detaches and reattaches the business side. The second
 * test drives the state machine and records each state change. Both tests join the Model
 * collection, so they never run in parallel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Minoza.Example;
using Minoza.Model;
using Minoza.Model.Display;
using Minoza.Model.UltrasoundTechnology;
using Xunit;

namespace Minoza.Tests
{
    /// <summary>
    /// The model runs alone: it is one model per process in the product, and its tool singletons are shared.
    /// </summary>
    [CollectionDefinition("Model", DisableParallelization = true)]
    public class ModelCollection
    {
    }

    /// <summary>
    /// Joins the collection defined above, which turns off parallel runs.
    /// </summary>
    [Collection("Model")]
    public class ModelTests
    {
        private static string NewFolder()
        {
            // A new GUID per test keeps the model folders apart; the folder is only named here.
            return Path.Combine(Path.GetTempPath(), "minoza-tests", Guid.NewGuid().ToString("N"));
        }

        [Fact]
        public void M1_ModelStartsWithItsGroupAndLayoutDetachesAttachesAgainAndDisposes()
        {
            using (var start = ModelStart.Create(NewFolder()))
            {
                start.Run(() =>
                {
                    var controller = start.Controller;
                    Assert.Equal(State.Setup, start.StateMachine.CurrentState);
                    IGroup group = Assert.Single(controller.Groups);
                    Assert.Equal("PA1", group.UserName.Value);
                    Assert.Equal(Technology.PhasedArray, group.GroupTechnology.Value);
                    Assert.Same(group, controller.Groups.CurrentSelection.Value);
                    Assert.Equal(LayoutType.ACS, controller.DisplaySettings.LayoutId.Value);

                    // While the scope is open the business side is detached and the groups list is
                    // empty; disposing the scope attaches it again.
                    using (controller.GetDetachAttachBusinessScope())
                    {
                        Assert.Empty(controller.Groups);
                    }

                    IGroup attached = Assert.Single(controller.Groups);
                    Assert.Equal(Technology.PhasedArray, attached.GroupTechnology.Value);
                    // The reattached group takes its ID from the engine's first context group.
                    Assert.Equal(start.Engine.BusinessCore.ContextGroups[0].ID, attached.ID);
                });
            }
        }

        [Fact]
        public void M2_StateMachineGoesThroughEachModeRefusesWhatIsNotReachableAndReportsEachChange()
        {
            using (var start = ModelStart.Create(NewFolder()))
            {
                start.Run(() =>
                {
                    ModelStateMachine machine = start.StateMachine;
                    var changes = new List<State>();
                    // The handler reads CurrentState after each change, so the list records each
                    // state entered.
                    machine.StateChanged += () => changes.Add(machine.CurrentState);

                    // Trace from Setup: starting gives Acquisition, the two pauses give Analysis
                    // then Acquisition, and the next three calls give Analysis, Acquisition and
                    // Calibration.
                    machine.StartAcquisition();
                    machine.PauseOrResume();
                    machine.PauseOrResume();
                    machine.GoToAnalysis();
                    machine.StartAcquisition();
                    machine.GoToCalibration();
                    Assert.False(machine.IsReachable(State.Setup));
                    // Setup is not reachable from Calibration, so this call changes nothing and
                    // raises no event; the list therefore goes straight from Calibration to
                    // Acquisition.
                    machine.GoToSetup();
                    Assert.Equal(State.Calibration, machine.CurrentState);
                    machine.StartAcquisition();
                    machine.GoToSetup();

                    Assert.Equal(new[]
                    {
                        State.Acquisition, State.Analysis, State.Acquisition, State.Analysis, State.Acquisition,
                        State.Calibration, State.Acquisition, State.Setup
                    }, changes.ToArray());
                    // The engine ends in the same state as the model's machine.
                    Assert.Equal(State.Setup, start.Engine.CurrentState);
                });
            }
        }
    }
}
