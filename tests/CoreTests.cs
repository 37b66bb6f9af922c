using System.Collections.Generic;
using System.Linq;
using Evvavo;
using Evvavo.Commands;
using Evvavo.Data;
using Evvavo.DesktopEditor.Commands;
using Evvavo.Models.Data;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>A content component with inspector members, as a library object has.</summary>
    public class Lamp : MonoBehaviour
    {
        [EvvavoInspector("Power")] public int Power { get; set; } = 3;
        [EvvavoInspector("Colours")] public Color[] Colours { get; set; } = { Color.red };
    }

    public class Core
    {
        public Core()
        {
            GameStateData.ClearAllData();
            Player.Reset();
        }

        /// <summary>Makes a scene object as a spawner does.</summary>
        private static ObjectController Spawn(int id, string name, int? parentId = null)
        {
            var go = new GameObject(name);
            go.AddComponent<Lamp>();
            return ObjectController.Create(go, new SpawnInitParams { IdInstance = id, Name = name, ParentId = parentId });
        }

        [Fact]
        public void SelectionIsUndoneAndRedone()
        {
            ObjectController a = Spawn(1, "A"), b = Spawn(2, "B");
            var seen = new List<List<ObjectController>>();
            ProjectData.SelectObjects += e => seen.Add(e.ObjectControllers);
            new SelectObjectCommand(null, new List<ObjectController> { a }, null).Execute();
            new SelectObjectCommand(new List<ObjectController> { a }, new List<ObjectController> { a, b }, null).Execute();

            CommandsManager.Undo();
            CommandsManager.Undo();
            CommandsManager.Redo();

            Assert.Equal(new[] { "A", "A B", "A", "", "A" }, seen.Select(s => string.Join(" ", s?.Select(x => x.Name) ?? new string[0])));
            Assert.True(CommandsManager.CanRedo());
        }

        [Fact]
        public void DeletingTakesTheChildrenAndAsksWhenLogicUsesThem()
        {
            ObjectController parent = Spawn(1, "Parent");
            Spawn(2, "Child", 1);
            Spawn(3, "Other");
            List<ObjectController> refused = null, deleted = null;
            ObjectControllerUtils.ObjectsCantBeDeleted += o => refused = o;
            ObjectControllerUtils.ObjectsDeleted += o => deleted = o;

            GameStateData.ObjectsUsedInLogic.Add(2);
            ObjectControllerUtils.DeleteObjects(new List<ObjectController> { parent });
            Assert.Equal(new[] { parent }, refused);
            Assert.Equal(3, GameStateData.GetObjectsInScene().Count);

            ObjectControllerUtils.ForceDeleteObjectsWithChildren(new List<ObjectController> { parent });
            Assert.Equal(new[] { 1, 2 }, deleted.Select(x => x.Id));
            Assert.Equal(new[] { "Other" }, GameStateData.GetObjectsInScene().Select(x => x.Name));
            Assert.Equal(0, GameStateData.GetRootObjectsScene().Single().Index);
            Assert.True(ProjectData.ObjectsAreChanged);
        }

        [Fact]
        public void PropertyChangeReachesTheComponentAndIsUndone()
        {
            ObjectController a = Spawn(1, "A"), b = Spawn(2, "B");
            b.SetInspectorPropertyValue("Lamp_0__Power", 7);
            List<InspectorPropertyInfo> infos = new[] { a, b }.Select(c => new InspectorPropertyInfo(c, c.InspectorProperties["Lamp_0__Power"])
                { PreModifyValue = c.InspectorProperties["Lamp_0__Power"].Data.PropertyValue.Value }).ToList();
            var callbacks = new List<object>();

            new ModifyPropertyCommand(infos, 5L, (name, value, index) => callbacks.Add(value)).Execute();
            Assert.Equal(new[] { 5, 5 }, new[] { a, b }.Select(c => c.GetComponent<Lamp>().Power));

            CommandsManager.Undo();
            Assert.Equal(new[] { 3, 7 }, new[] { a, b }.Select(c => c.GetComponent<Lamp>().Power));
            Assert.Equal(new object[] { 5L, null }, callbacks);
        }

        [Fact]
        public void ArrayMemberIsAddedAndTheUndoRemovesIt()
        {
            ObjectController a = Spawn(1, "A");
            var info = new InspectorPropertyInfo(a, a.InspectorProperties["Lamp_0__Colours"])
                { PreModifyValue = new RemoveArrayMember { Indices = new List<int> { 0 } } };

            new ModifyPropertyCommand(new[] { info }, new CreateArrayMember { NewMember = Color.white, Index = 0 }, null, false, true, true).Execute();
            Assert.Equal(new[] { Color.white, Color.red }, a.GetComponent<Lamp>().Colours);

            CommandsManager.Undo();
            Assert.Equal(new[] { Color.red }, a.GetComponent<Lamp>().Colours);
        }

        [Fact]
        public void TransformChangeIsUndoneAndANewCommandDropsTheRedo()
        {
            ObjectController a = Spawn(1, "A");
            TransformDT before = a.transform.ToLocalTransformDT(), after = a.transform.ToLocalTransformDT();
            after.PositionDT.x = 2;
            var objects = new List<ObjectController> { a };

            new ModifyCommand(objects, new Dictionary<int, TransformDT> { [1] = before }, new Dictionary<int, TransformDT> { [1] = after }).Execute();
            Assert.Equal(2f, a.transform.localPosition.x);
            CommandsManager.Undo();
            Assert.Equal(0f, a.transform.localPosition.x);
            Assert.True(CommandsManager.CanRedo());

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
            ObjectController child = ObjectController.Create(new GameObject("Lamp", typeof(Lamp)), new SpawnInitParams
            {
                IdInstance = 5, ParentId = 1, Index = 0, PropertyValues = new Dictionary<string, object>
                {
                    ["Lamp_0__Power"] = 9L, ["Lamp_0__Colours"] = Newtonsoft.Json.Linq.JArray.Parse("[{\"r\":0,\"g\":1,\"b\":0,\"a\":1}]"),
                },
            });

            Assert.Equal(new[] { "Lamp", "First" }, parent.Children.Select(x => x.Name));
            Assert.Equal(9, child.GetComponent<Lamp>().Power);
            SpawnInitParams copy = child.GetSpawnInitParams();
            Assert.Equal((1, 0, 9), (copy.ParentId.Value, copy.Index, copy.PropertyValues["Lamp_0__Power"]));
            Assert.Equal(Color.green, child.InspectorProperties["Lamp_0__Colours"].Data.PropertyValue.GetPropertyRealValue(0));
            Assert.Equal(6, GameStateData.GetNextObjectIdInScene());
            var bulb = new GameObject("Bulb");
            bulb.transform.SetParent(child.transform);
            Assert.Same(child, bulb.GetWrapper().GetObjectController());
        }
    }
}
