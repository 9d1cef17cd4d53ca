#!/usr/bin/env python3
"""Stand-in for the EU VIES VAT validation web service (checkVatService of
002_IxnerenTools/src/Sys/VATCheckOnline). SOAP 1.1 over HTTP on 127.0.0.1.
Answers checkVat and checkVatApprox from its own data file of registered numbers
(registry.json beside it, or the second argument); a malformed number gives a
soap:Fault INVALID_INPUT.  Usage: vies_stub.py PORT [DATAFILE]"""
import datetime, json, os, re, sys, uuid
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from xml.sax.saxutils import escape

NS = "urn:ec.europa.eu:taxud:vies:services:checkVat:types"
ENV = "http://schemas.xmlsoap.org/soap/envelope/"
DATA = json.load(open(sys.argv[2] if len(sys.argv) > 2 else os.path.join(os.path.dirname(os.path.abspath(__file__)), "registry.json"), encoding="utf-8"))
TRADER = ["traderName", "traderCompanyType", "traderStreet", "traderPostcode", "traderCity"]


def norm(s):
    return " ".join((s or "").upper().split())


def envelope(body):
    return ('<?xml version="1.0" encoding="UTF-8"?><soap:Envelope xmlns:soap="%s"><soap:Body>%s</soap:Body></soap:Envelope>' % (ENV, body)).encode("utf-8")


def elems(pairs):
    return "".join("<%s>%s</%s>" % (k, escape(str(v)), k) for k, v in pairs if v is not None)


class Fault(Exception):
    pass


def lookup(req):
    cc, num = (req.get("countryCode") or "").strip().upper(), re.sub(r"[\s.-]", "", req.get("vatNumber") or "")
    if not re.fullmatch(r"[A-Z]{2}", cc) or not re.fullmatch(r"[0-9A-Za-z+*]{2,12}", num):
        raise Fault("INVALID_INPUT")
    return cc, num, DATA.get(cc, {}).get(num.upper())


def check_vat(req):
    cc, num, rec = lookup(req)
    rec = rec or {}
    return "checkVatResponse", [("countryCode", cc), ("vatNumber", num), ("requestDate", datetime.date.today().isoformat() + "+00:00"),
                                ("valid", "true" if rec else "false"), ("name", rec.get("name", "")), ("address", rec.get("address", ""))]


def check_vat_approx(req):
    cc, num, rec = lookup(req)
    out = [("countryCode", cc), ("vatNumber", num), ("requestDate", datetime.date.today().isoformat() + "+00:00"), ("valid", "true" if rec else "false")]
    for f in TRADER:
        out.append((f, req.get(f)))
    out.append(("traderAddress", rec.get("address") if rec else None))
    for f in TRADER:
        if rec and req.get(f):
            out.append((f + "Match", "1" if norm(req[f]) == norm(rec.get(f)) else "2"))
    out.append(("requestIdentifier", uuid.uuid4().hex[:16].upper() if rec and req.get("requesterVatNumber") else ""))
    return "checkVatApproxResponse", out


OPS = {"checkVat": check_vat, "checkVatApprox": check_vat_approx}


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        raw = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        try:
            body = ET.fromstring(raw).find("{%s}Body" % ENV)
            op = body[0]
            name = op.tag.split("}")[-1]
            req = {c.tag.split("}")[-1]: (c.text or "") for c in op}
            if name not in OPS:
                raise Fault("Unknown operation " + name)
            resp, pairs = OPS[name](req)
            code, out = 200, envelope('<%s xmlns="%s">%s</%s>' % (resp, NS, elems(pairs), resp))
        except Fault as f:
            code, out = 500, envelope("<soap:Fault><faultcode>soap:Server</faultcode><faultstring>%s</faultstring></soap:Fault>" % escape(str(f)))
        except Exception as e:
            code, out = 500, envelope("<soap:Fault><faultcode>soap:Client</faultcode><faultstring>%s</faultstring></soap:Fault>" % escape(repr(e)))
        self.send_response(code)
        self.send_header("Content-Type", "text/xml; charset=utf-8")
        self.send_header("Content-Length", str(len(out)))
        self.end_headers()
        self.wfile.write(out)

    def log_message(self, *a):
        pass


if __name__ == "__main__":
    srv = ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler)
    print("vies stand-in on 127.0.0.1:%d" % srv.server_address[1], flush=True)
    srv.serve_forever()
