/*
 * Runs queued actions one at a time on a MonoBehaviour's coroutine. After each action is called,
 * the coroutine waits until moveNext clears the block flag. A non-empty m_error ends the sequence
 * early, and onSynFinish(id) runs either way.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class SynState {
	private List<Action> m_ops;
	private MonoBehaviour m_runner;
	protected bool m_isBlock;
	protected string m_error;

	public SynState(MonoBehaviour runner){
		m_runner = runner;
		m_ops = new List<Action>();
		m_isBlock = true;
		m_error = null;
	}

	public virtual bool IsError{
		get{return !String.IsNullOrEmpty (m_error);}
	}
	
	public virtual string Error{
		get{return m_error;}
	}

	public void addOp(Action op){
		m_ops.Add(op);
	}
	public void addOp(params Action[] op){
		for(int i = 0; i < op.Length;i++){
			m_ops.Add(op[i]);
		}
	}
	public void clearOp(){
		m_ops.Clear();
	}

	public void beginSyn(string id){
		// With no runner nothing starts, and onSynFinish is never reached.
		if(m_runner != null){
			m_error = null;
			m_runner.StartCoroutine(run (id));
		}
	}

	public void moveNext(){
		m_isBlock = false;
	}

	public virtual void stop(){
		m_runner.StopAllCoroutines();
	}

	protected virtual void onSynFinish(string id){

	}
	IEnumerator run(string id){
		m_isBlock = true;
		for(int i = 0; i < m_ops.Count; i++){
			Action op = m_ops[i];
			op();
			while(m_isBlock){
				yield return null;
			}
			// Re-arming the flag here means a moveNext called inside an action releases only that
			// action and never skips the next one.
			m_isBlock = true;
			if (IsError)
				break;
		}
		onSynFinish (id);
	}
}
