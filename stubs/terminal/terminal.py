#!/usr/bin/env python3
"""Replaces the CipherLab 8000L data terminal (basic and extended "EV" firmware) at the other end
of the serial link of CL8000LCommunicator / ALVEVIACommunicator.

Usage: terminal.py <datafile.json> [<port link to hold open>]   (run behind socat, see start.sh)
Line protocol on stdin/stdout, UTF-8, one line per command, fields separated by TAB:
  answer = zero or more "<tag>\t<fixed-width line>" (H header, R record, S serial, I item, U user)
           then "OK" / "OK\t<value>", or "ERR\t<text>".
Tables are loaded from the data file and kept in memory for the whole run.
"""
import json, os, sys, threading, time
from datetime import datetime
from decimal import Decimal

def num(v, n):
    s = format(Decimal(str(v)).normalize(), "f")
    return s.rjust(n)[:n]


def dec(s):
    s = s.strip().replace(" ", "")
    return Decimal(s) if s else Decimal(0)


def fix(s, n, right=False):
    s = s or ""
    return (s.rjust(n) if right else s.ljust(n))[:n]


class Terminal:
    def __init__(self, data):
        self.id = data.get("id", "")
        self.items = [dict(i) for i in data.get("items", [])]
        self.users = [dict(u) for u in data.get("users", [])]
        self.records, self.serials = [], []
        for r in data.get("records", []):
            self.records.append(r)
            for s in r.get("serials", []):
                self.serials.append({"code": r["code"], "no": s, "refund": Decimal(str(r.get("quantity", 0))) < 0})
        self.documents = data.get("documents", [])
        self.logged = False

    # fixed-width lines of the terminal's records
    def item_line(self, i):
        code = i["code"]
        return (code.rjust(64 if len(code) > 13 else 13) + num(i.get("quantity", 0), 6) + num(i.get("price", 0), 7)
                + fix(i.get("name"), 32) + fix(i.get("text"), 32) + str(i.get("attribute", "1"))[:1])

    def user_line(self, u):
        return fix(u["id"], 1) + fix(u.get("name"), 16) + fix(u.get("pin"), 4)

    def record_line(self, r):
        code = r["code"]
        t = datetime.fromisoformat(r.get("time", "2000-01-01T00:00"))
        return code.rjust(64 if len(code) > 13 else 13) + num(r.get("quantity", 0), 6) + fix(r.get("user", "0"), 1) + t.strftime("%m%d%H%M")

    def serial_line(self, s):
        code = s["code"]
        return code.rjust(64 if len(code) > 13 else 13) + ("1" if s["refund"] else "0") + fix(s["no"], 20)

    def header_line(self, d):
        return (fix(str(d["documentId"]), 5, True) + fix(d.get("type"), 1) + fix(d.get("text"), 32)
                + num(d.get("price", 0), 9) + num(d.get("actualPrice", 0), 9) + fix(d.get("customer"), 6)
                + fix(d.get("user"), 1) + fix(str(len(d.get("records", []))), 5, True) + fix(d.get("id"), 10)
                + fix(str(d.get("status", 0)), 1))

    def doc_record_line(self, r):
        return (fix(r["code"], 64, True) + num(r.get("quantity", 0), 6) + num(r.get("actualQuantity", 0), 6)
                + num(r.get("price", 0), 7) + fix(r.get("name"), 28) + fix(r.get("place"), 4) + fix(r.get("user"), 1))

    # lookups
    def item(self, code):
        return next((i for i in self.items if i["code"] == code.strip()), None)

    def user(self, uid):
        return next((u for u in self.users if u["id"] == uid), None)

    def docs(self, t):
        return [d for d in self.documents if t == "" or d.get("type") == t]

    def doc(self, mode, key):
        k = "id" if mode == "1" else "documentId"
        d = next((d for d in self.documents if str(d.get(k, "")).strip() == key.strip()), None)
        if d is None:
            raise KeyError("Doklad '%s' sa v databanke nenachádza." % key)
        return d

    def head(self, d):
        u = d.get("user", "")
        return [("H", self.header_line(d))] + ([("U", self.user_line(self.user(u) or {"id": u}))] if u else [])

    def full(self, d):
        out = self.head(d)
        for r in d.get("records", []):
            out.append(("R", self.doc_record_line(r)))
            if self.item(r["code"]):
                out.append(("I", self.item_line(self.item(r["code"]))))
            if self.user(r.get("user", "")):
                out.append(("U", self.user_line(self.user(r["user"]))))
            out += [("S", fix(s, 64)) for s in r.get("serials", [])]
        return out

    @staticmethod
    def parse_header(h):
        return {"documentId": int(h[0:5].strip() or 0), "type": h[5].strip(), "text": h[6:38].strip(),
                "price": str(dec(h[38:47])), "actualPrice": str(dec(h[47:56])), "customer": h[56:62].strip(),
                "user": h[62].strip(), "id": h[68:78].strip(), "status": int(h[78].strip() or 0)}

    # commands: each returns (lines, value)
    def run(self, cmd, a):
        if cmd == "LOGIN":
            self.logged = True
            return [], None
        if cmd in ("LOGOUT", "RESTART"):
            self.logged = False
            return [], None
        if not self.logged:
            raise PermissionError("Terminál nie je prihlásený.")
        if cmd == "ID":
            return [], self.id
        if cmd == "ITEMADD":
            t = a[1]
            cl = 64 if len(t) > 100 else 13
            new = {"code": t[:cl].strip(), "quantity": str(dec(t[cl:cl + 6])), "price": str(dec(t[cl + 6:cl + 13])),
                   "name": t[cl + 13:cl + 45].strip(), "text": t[cl + 45:cl + 77].strip(), "attribute": t[cl + 77]}
            old = self.item(new["code"])
            if old and a[0] != "1":
                raise ValueError("Položka s kódom '%s' už v databanke je." % new["code"])
            if old:
                self.items.remove(old)
            self.items.append(new)
            return [], None
        if cmd == "ITEM":
            i = self.item(a[0])
            return [], self.item_line(i) if i else None
        if cmd == "ITEMSDEL":
            self.items.clear()
            return [], None
        if cmd == "USERADD":
            u = {"id": a[0][0], "name": a[0][1:17].strip(), "pin": a[0][17:21].strip()}
            self.users = [x for x in self.users if x["id"] != u["id"]] + [u]
            return [], None
        if cmd == "USERCOUNT":
            return [], len(self.users)
        if cmd == "USER":
            n = int(a[0])
            return [], self.user_line(self.users[n - 1]) if 0 < n <= len(self.users) else None
        if cmd == "USERSDEL":
            self.users.clear()
            return [], None
        if cmd == "RECCOUNT":
            return [], len(self.records)
        if cmd == "SNCOUNT":
            return [], len(self.serials)
        if cmd in ("REC", "SN"):
            q = self.records if cmd == "REC" else self.serials
            if not q:
                raise IndexError("Žiadny záznam.")
            line = (self.record_line if cmd == "REC" else self.serial_line)(q[0])
            if a and a[0] == "1":
                q.pop(0)
            return [], line
        if cmd in ("RECDEL", "SNDEL"):
            q = self.records if cmd == "RECDEL" else self.serials
            if not q:
                raise IndexError("Žiadny záznam.")
            q.pop(0)
            return [], None
        if cmd == "RECSDEL":
            self.records.clear()
            self.serials.clear()
            return [], None
        if cmd == "DOCCOUNT":
            return [], len(self.docs(a[0]))
        if cmd == "DOCLIST":
            return [l for d in self.docs(a[0]) for l in self.head(d)], None
        if cmd == "DOCALL":
            return [l for d in self.docs(a[0]) for l in self.full(d)], None
        if cmd == "DOC":
            return self.head(self.doc(a[0], a[1])), None
        if cmd == "DOCFULL":
            return self.full(self.doc(a[0], a[1])), None
        if cmd == "DOCDEL":
            self.documents.remove(self.doc(a[0], a[1]))
            return [], None
        if cmd == "DOCSDEL":
            gone = self.docs(a[0])
            self.documents = [d for d in self.documents if d not in gone]
            return [], None
        if cmd == "DOCADD":
            d = self.parse_header(a[0])
            if d["id"] and any(x.get("id") == d["id"] for x in self.documents):
                raise ValueError("Doklad s Id '%s' už v databanke je." % d["id"])
            d["documentId"] = max([x["documentId"] for x in self.documents] + [0]) + 1
            d["records"] = []
            self.documents.append(d)
            return [], d["documentId"]
        if cmd == "DOCSET":
            d = self.parse_header(a[0])
            old = self.doc("0", str(d["documentId"]))
            d["records"] = old.get("records", [])
            old.clear()
            old.update(d)
            return [], None
        if cmd == "DOCREC":
            r = a[1]
            self.doc("0", a[0]).setdefault("records", []).append(
                {"code": r[0:64].strip(), "quantity": str(dec(r[64:70])), "actualQuantity": str(dec(r[70:76])),
                 "price": str(dec(r[76:83])), "name": r[83:111].strip(), "place": r[111:115].strip(),
                 "user": r[115].strip(), "serials": []})
            return [], None
        if cmd == "DOCSN":
            recs = self.doc("0", a[0]).get("records", [])
            if not recs:
                raise IndexError("Doklad nemá záznam pre sériové číslo.")
            recs[-1].setdefault("serials", []).append(a[1].strip())
            return [], None
        raise ValueError("Neznámy príkaz '%s'." % cmd)


def hold(path):
    # keeps the pty's slave side open, so the link outlives each open/close of the port
    for _ in range(100):
        try:
            hold.fd = os.open(path, os.O_RDWR | os.O_NOCTTY)
            return
        except OSError:
            time.sleep(0.05)


def main():
    with open(sys.argv[1], encoding="utf-8") as f:
        term = Terminal(json.load(f))
    if len(sys.argv) > 2:
        threading.Thread(target=hold, args=(sys.argv[2],), daemon=True).start()
    out = sys.stdout
    for raw in sys.stdin.buffer:
        line = raw.decode("utf-8", "replace").rstrip("\r\n")
        if not line:
            continue
        parts = line.split("\t")
        try:
            lines, value = term.run(parts[0], parts[1:])
            text = "".join("%s\t%s\n" % l for l in lines) + ("OK\n" if value is None else "OK\t%s\n" % value)
        except (LookupError, ValueError, ArithmeticError, PermissionError) as e:
            text = "ERR\t%s\n" % (e.args[0] if e.args else e)
        out.buffer.write(text.encode("utf-8"))
        out.flush()


if __name__ == "__main__":
    main()
