/*
 * Tests the editor core without a server. Each test builds scene objects as a spawner does,
 * through ObjectController.Create with SpawnInitParams, then checks the shared GameStateData,
 * ProjectData and CommandsManager state that its calls change. The cases are deleting a parent
 * whose child logic uses, undoing and redoing commands, and spawn parameters that place an object
 * and set its values.
 */
using System.Collections.Generic;
using System.Linq;
using Evvavo;
using Evvavo.Data;
using Evvavo.DesktopEditor.Commands;
using Evvavo.Models.Data;
using Evvavo.Samples;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class Core
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test. Clearing the
        /// static scene data and the player keeps objects, ids and flags from leaking from one test
        /// into the next.
        /// </summary>
        public Core()
        {
            GameStateData.ClearAllData();
            Player.Reset();
        }

        /// <summary>Makes a scene object as a spawner does.</summary>
        private static ObjectController Spawn(int id, string name, int? parentId = null)
            => ObjectController.Create(new GameObject(name), new SpawnInitParams { IdInstance = id, Name = name, ParentId = parentId });

        [Fact]
        public void DeletingTakesTheChildrenAndAsksWhenLogicUsesThem()
        {
            ObjectController parent = Spawn(1, "Parent");
            Spawn(2, "Child", 1);
            Spawn(3, "Other");
            List<ObjectController> refused = null, deleted = null;
            ObjectControllerUtils.ObjectsCantBeDeleted += o => refused = o;
            ObjectControllerUtils.ObjectsDeleted += o => deleted = o;

            // Child 2 is marked as used in logic, so deleting its parent is refused. The requested
            // list comes back through ObjectsCantBeDeleted, and all three objects stay.
            GameStateData.ObjectsUsedInLogic.Add(2);
            ObjectControllerUtils.DeleteObjects(new List<ObjectController> { parent });
            Assert.Equal(new[] { parent }, refused);
            Assert.Equal(3, GameStateData.GetObjectsInScene().Count);

            // The forced delete skips that check and removes the parent with its child, reported
            // as ids 1 then 2. Only Other is left, as the single root with index 0, and the
            // project is marked as changed.
            ObjectControllerUtils.ForceDeleteObjectsWithChildren(new List<ObjectController> { parent });
            Assert.Equal(new[] { 1, 2 }, deleted.Select(x => x.Id));
            Assert.Equal(new[] { "Other" }, GameStateData.GetObjectsInScene().Select(x => x.Name));
            Assert.Equal(0, GameStateData.GetRootObjectsScene().Single().Index);
            Assert.True(ProjectData.ObjectsAreChanged);
        }

        [Fact]
        public void TransformChangeIsUndoneAndANewCommandDropsTheRedo()
        {
            ObjectController a = Spawn(1, "A");
            // These are two snapshots of the same transform, and only the second gets x = 2. The
            // command therefore moves the object from x 0 to x 2, and its undo moves it back to 0.
            TransformDT before = a.transform.ToLocalTransformDT(), after = a.transform.ToLocalTransformDT();
            after.PositionDT.x = 2;
            var objects = new List<ObjectController> { a };

            new ModifyCommand(objects, new Dictionary<int, TransformDT> { [1] = before }, new Dictionary<int, TransformDT> { [1] = after }).Execute();
            Assert.Equal(2f, a.transform.localPosition.x);
            CommandsManager.Undo();
            Assert.Equal(0f, a.transform.localPosition.x);
            Assert.True(CommandsManager.CanRedo());

            // A new command after an undo drops the redo step, as CanRedo turns false, while its
            // own undo still turns the object back on.
            new SetObjectActivityCommand(objects, false).Execute();
            Assert.False(a.ActiveSelf);
            Assert.False(CommandsManager.CanRedo());
            CommandsManager.Undo();
            Assert.True(a.ActiveSelf);
        }

        [Fact]
        public void SpawnParametersPlaceTheObjectAndKeepItsValues()
        {
            ObjectController parent = Spawn(1, "Parent");
            Spawn(2, "First", 1);
            // Index 0 puts Robot ahead of First among Parent's children. Speed arrives as a double
            // and Waypoints as a JSON array, and the asserts show them turned into a float and a
            // Vector3 array.
            ObjectController child = ObjectController.Create(new GameObject("Robot", typeof(SampleRobot)), new SpawnInitParams
            {
                IdInstance = 5, ParentId = 1, Index = 0, PropertyValues = new Dictionary<string, object>
                {
                    ["SampleRobot_0__Speed"] = 2.5, ["SampleRobot_0__Waypoints"] = Newtonsoft.Json.Linq.JArray.Parse("[{\"x\":0,\"y\":1,\"z\":2}]"),
                },
            });

            Assert.Equal(new[] { "Robot", "First" }, parent.Children.Select(x => x.Name));
            Assert.Equal(2.5f, child.GetComponent<SampleRobot>().Speed);
            Assert.Equal(new[] { new Vector3(0f, 1f, 2f) }, child.GetComponent<SampleRobot>().Waypoints);
            // The read-back parameters keep parent 1, index 0 and Speed as the float 2.5f.
            SpawnInitParams copy = child.GetSpawnInitParams();
            Assert.Equal((1, 0, 2.5f), (copy.ParentId.Value, copy.Index, copy.PropertyValues["SampleRobot_0__Speed"]));
            Assert.Equal(new Vector3(0f, 1f, 2f), child.InspectorProperties["SampleRobot_0__Waypoints"].Data.PropertyValue.GetPropertyRealValue(0));
        }
    }
}
