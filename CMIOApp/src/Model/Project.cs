/*
 * Serializable project that holds a name, a Guid and the observable list of axes. The Name and
 * Axes setters refuse blank or null input instead of storing it. RemoveAxis and Close disconnect
 * axis motors, so every Axis in the list needs a non-null Motor.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Collections.ObjectModel;

using GalaSoft.MvvmLight;


namespace CMIOApp.Model
{
    [DataContract(Namespace = "")]
    public class Project : ObservableObject
    {
        [DataMember(IsRequired = true)]
        Guid id;

        [DataMember(IsRequired = true)]
        string name;

        [DataMember(IsRequired = true)]
        ObservableCollection<Axis> axes;

        public Project(string name = null)
        {
            id = Guid.NewGuid();
            // Goes through the Name setter, so a blank argument is replaced by the default name.
            Name = (!String.IsNullOrWhiteSpace(name)) ? name : "Cool Muscle Project";

            axes = new ObservableCollection<Axis>();
        }

        public Guid Id
        {
            get { return id; }
            private set { id = value; }
        }


        public string Name
        {
            get { return name; }
            set
            {
                // Blank names are ignored, and the previous name stays.
                if (String.IsNullOrWhiteSpace(value))
                {
                    return;
                }
                Set(ref name, value);
            }
        }

        public ObservableCollection<Axis> Axes
        {
            // When the field is null, the getter returns a new empty collection without storing it
            // in the field.
            get { return axes ?? new ObservableCollection<Axis>(); }
            set
            {
                if (value == null)
                {
                    value = new ObservableCollection<Axis>();
                }

                Set(ref axes, value);
            }
        }

        public void RemoveAxis(Axis axis)
        {
            // The motor is disconnected before the axis leaves the list.
            axis.Motor.Disconnect();
            Axes.Remove(axis);
        }

        public void Close()
        {
            // Disconnects every motor but leaves the axes in the list.
            foreach (var axis in Axes)
            {
                axis.Motor.Disconnect();
            }
        }

    }
}
