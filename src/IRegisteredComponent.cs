/*
 * Requires implementers to return the base class Type of their registered component.
 */
using System;

// Interface for getting the registered component in the derived class of the derived class.
public interface IRegisteredComponent {
	Type GetRegisteredComponentBaseClassType();
}
